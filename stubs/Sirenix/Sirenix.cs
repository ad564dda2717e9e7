// Stand-in of Sirenix Odin Inspector / Odin Serializer (SerializedMonoBehaviour, OdinSerialize), written for this project.
// Odin's serializer is what lets these components keep dictionaries; here stubs/UnityEngine/Cloner.cs recognises the
// base class and the attribute by name and copies such fields on Instantiate.
using System;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public abstract class SerializedMonoBehaviour : MonoBehaviour
    {
    }
}

namespace Sirenix.Serialization
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class OdinSerializeAttribute : Attribute
    {
    }
}
