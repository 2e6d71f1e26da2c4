/*
 * A settings asset that lists the physic materials allowed as ground.
 */
using UnityEngine;

namespace TellaDor.Services.SceneryService
{
    public class BasicScenerySetting : ScriptableObject
    {
        public PhysicMaterial[] allowedGrounds;
    }
}
