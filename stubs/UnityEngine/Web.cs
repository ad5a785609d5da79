// Stand-in for the Unity engine's web requests, coroutine waits, UI widgets and scene loading.
// Not the engine.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine {

    public abstract class CustomYieldInstruction {
        public abstract bool keepWaiting { get; }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction {
        readonly DateTime end;

        public WaitForSecondsRealtime(float time) {
            end = DateTime.UtcNow.AddSeconds(time);
        }

        public override bool keepWaiting => DateTime.UtcNow < end;
    }

    public class WWWForm {
        internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();

        public void AddField(string fieldName, string value) {
            fields[fieldName] = value;
        }
    }

    // Posts the form when made and waits for the reply, so a coroutine that yields it goes on at
    // its next step. HttpClient follows the http_proxy setting.
    public class WWW : CustomYieldInstruction, IDisposable {
        public string text { get; } = "";

        public WWW(string url, WWWForm form) {
            try {
                using HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
                text = client.PostAsync(url, new FormUrlEncodedContent(form.fields)).Result.Content.ReadAsStringAsync().Result;
            } catch (Exception) {
                // A failed request leaves the text empty.
            }
        }

        public override bool keepWaiting => false;

        // The client is closed once the reply is read, so nothing is left to release.
        public void Dispose() { }
    }
}

namespace UnityEngine.UI {

    public class Text : Component {
        public string text = "";
    }

    public class InputField : Component {
        public string text = "";
    }

    // The value stays between 0 and maxValue.
    public class Slider : Component {
        public float maxValue = 1;
        float current;

        public float value { get => current; set => current = Math.Clamp(value, 0, maxValue); }
    }
}

namespace UnityEngine.SceneManagement {

    public static class SceneManager {
        // The scene is built anew at the end of the frame.
        public static void LoadScene(string sceneName) {
            Engine.sceneToLoad = sceneName;
        }
    }
}
