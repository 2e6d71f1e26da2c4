/*
 * Declares empty audio and scene service interfaces and two components that have no behaviour;
 * SceneAudioService implements both interfaces.
 */
using UnityEngine;

namespace TellaDor.Services.Audio
{
    public interface ISceneAudioService
    {
    }

    public interface ISceneService
    {
    }

    public class SceneAudioService : MonoBehaviour, ISceneAudioService, ISceneService
    {
    }

    public class VehicleSounds : MonoBehaviour
    {
    }
}
