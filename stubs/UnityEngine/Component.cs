// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] GameObject owner;

        public GameObject gameObject { get => owner; internal set => owner = value; }
        public Transform transform => owner.transform;
        public override string name { get => owner.name; set => owner.name = value; }
        public string tag { get => owner.tag; set => owner.tag = value; }

        public bool CompareTag(string tag) => owner.tag == tag;
        public T GetComponent<T>() => owner.GetComponent<T>();
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    // Scripts. The engine calls their messages (Awake, Start, Update ...) by name, see Engine.
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;
    }
}
