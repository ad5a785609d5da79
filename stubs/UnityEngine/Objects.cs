// Stand-in for the Unity engine's objects and components: only what the game and its start call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

    public class Object {
        public string name;

        internal virtual Object Copy() => (Object)MemberwiseClone();

        // Clones the whole object with its components' field values into the scene; for a
        // component the clone's own component of that type is returned.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
            GameObject from = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject clone = (GameObject)from.Copy();
            clone.components = new List<Component>();
            foreach (Component part in from.components) {
                Component copy = (Component)part.Copy();
                copy.gameObject = clone;
                clone.components.Add(copy);
            }
            clone.transform = clone.GetComponent<Transform>();
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            Engine.Add(clone);
            return original is GameObject ? (T)(Object)clone : (T)(Object)clone.GetComponent(original.GetType());
        }

        // The object leaves the scene at the end of the frame.
        public static void Destroy(Object obj) {
            Engine.doomed.Add((GameObject)obj);
        }
    }

    public class GameObject : Object {
        public string tag = "Untagged";
        public Transform transform;
        internal List<Component> components = new List<Component>();

        public bool activeSelf { get; private set; } = true;

        // A prefab is made with inScene false: it is kept out of the scene and gets no messages.
        public GameObject(string name, bool inScene = true) {
            this.name = name;
            if (inScene)
                Engine.Add(this);
            transform = AddComponent<Transform>();
        }

        public void SetActive(bool value) {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new() {
            T part = new T { gameObject = this };
            components.Add(part);
            if (Engine.objects.Contains(this))
                Engine.Wake(part);
            return part;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public Component GetComponent(Type type) => gameObject.GetComponent(type);
    }

    public class Behaviour : Component {
        bool on = true;

        // Turning a behaviour on sends it OnEnable when its object is active in the scene.
        public bool enabled {
            get => on;
            set {
                bool wakes = value && !on;
                on = value;
                if (wakes && gameObject.activeSelf && Engine.objects.Contains(gameObject))
                    Engine.Send(this, "OnEnable");
            }
        }
    }

    public class MonoBehaviour : Behaviour {
        public void StartCoroutine(IEnumerator routine) {
            Engine.StartCoroutine(this, routine);
        }
    }

    public class Transform : Component {
        public Vector3 position;
        public Quaternion rotation;

        // There are no parents, so the local position is the position.
        public Vector3 localPosition { get => position; set => position = value; }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation.eulerAngles = value; }
    }

    public class Camera : Behaviour {
        public float fieldOfView = 60;

        public static Camera main => Engine.objects.Where(o => o.activeSelf && o.tag == "MainCamera")
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        // A pinhole projection from the camera's position, looking along z.
        public Vector3 ScreenToWorldPoint(Vector3 position) {
            float perPixel = 2 * position.z * MathF.Tan(fieldOfView * MathF.PI / 360) / Screen.height;
            return transform.position + new Vector3((position.x - Screen.width / 2f) * perPixel, (position.y - Screen.height / 2f) * perPixel, position.z);
        }
    }

    public class AudioClip : Object {
    }

    // Keeps whether it is paused and which clips it played, so the host can show them.
    public class AudioSource : Behaviour {
        public bool paused;
        public List<AudioClip> played = new List<AudioClip>();

        public void PlayOneShot(AudioClip clip) {
            played.Add(clip);
        }

        // A one-shot is over as soon as it is played here, so there is nothing left to stop.
        public void Stop() {
        }

        public void Pause() {
            paused = true;
        }

        public void UnPause() {
            paused = false;
        }

        internal override Object Copy() {
            AudioSource copy = (AudioSource)base.Copy();
            copy.played = new List<AudioClip>();
            return copy;
        }
    }
}
