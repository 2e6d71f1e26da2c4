// Stand-in for outside packages: ModestTree (Zenject's helpers), imported but unused namespaces, and the traffic system asset.
using UnityEngine;

namespace ModestTree
{
    public static class StringExtensions
    {
        public static bool IsEmpty(this string s) => string.IsNullOrEmpty(s);
    }
}

namespace DG.Tweening { internal class Placeholder {} }
namespace EPPZ.Unity.NonSerialPrefs.Runtime { internal class Placeholder {} }
namespace GameCreator.Vehicles { internal class Placeholder {} }
namespace GK.WorldController.UI { internal class Placeholder {} }

public class TSTrafficLight
{
    public enum LightType { Red, Yellow, Green }
}

public class JALTALORTrafficSimpleCar : MonoBehaviour { public float maxSpeed; }
public class JALTALORTrafficAI : MonoBehaviour { public float CarSpeed; }
public class JALTALORTrafficVehicleGraphicsDescriptor : MonoBehaviour { public ParticleSystem DustParticleClone; }
