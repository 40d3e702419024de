// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement, UnityEngine.Events):
// only the members that the plug-in and its host call. Nothing is drawn. The host runs a frame with SendMessage("Update"),
// moves Time.unscaledTime on itself and sets Input.down for the one frame in which a key is pressed.
using System.Linq;
namespace UnityEngine
{
    public class Object
    {
        internal static readonly System.Collections.Generic.List<Object> live=new();
        private bool destroyed;
        public virtual string name{get;set;}="";
        public Object(){live.Add(this);}
        public static implicit operator bool(Object o)=>o!=null&&!o.destroyed;
        /// <summary>
        /// Destroys at once and calls OnDestroy on each component of a destroyed GameObject and its
        /// children; Unity delays destruction until after the current frame's updates.
        /// </summary>
        public static void Destroy(Object o)
        {
            if(!o)return;
            o.destroyed=true;live.Remove(o);
            if(o is GameObject go){foreach(var c in go.components.Append(go.transform))Destroy(c);foreach(var child in go.transform.children.ToArray())Destroy(child.gameObject);}
            else o.GetType().GetMethod("OnDestroy",Flags)?.Invoke(o,null);
        }
        internal const System.Reflection.BindingFlags Flags=System.Reflection.BindingFlags.Instance|System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.NonPublic;
    }
    public static class Resources{public static T[] FindObjectsOfTypeAll<T>()where T:Object=>Object.live.OfType<T>().ToArray();}
    public class Component:Object
    {
        public GameObject gameObject;
        public override string name{get=>gameObject.name;set=>gameObject.name=value;}
        public Transform transform=>gameObject.transform;
        public T GetComponent<T>()=>gameObject.GetComponent<T>();
    }
    public class MonoBehaviour:Component{}
    public class ScriptableObject:Object{}
    public sealed class GameObject:Object
    {
        internal readonly System.Collections.Generic.List<Component> components=new();
        public readonly Transform transform;
        public bool activeSelf{get;private set;}=true;
        public GameObject(string name,params System.Type[] types)
        {
            this.name=name;transform=types.Contains(typeof(RectTransform))?new RectTransform():new Transform();transform.gameObject=this;
            foreach(var type in types)if(!typeof(Transform).IsAssignableFrom(type))AddComponent(type);
        }
        // Awake runs as soon as the component is added, as the engine does for an active object.
        public Component AddComponent(System.Type type){var c=(Component)System.Activator.CreateInstance(type,true);c.gameObject=this;components.Add(c);SendTo(c,"Awake");return c;}
        public T AddComponent<T>()where T:Component=>(T)AddComponent(typeof(T));
        public T GetComponent<T>()=>transform is T t?t:components.OfType<T>().FirstOrDefault();
        /// <summary>
        /// Only records the flag here; in Unity an inactive object and its children get no Update,
        /// and their scripts receive OnDisable.
        /// </summary>
        public void SetActive(bool value)=>activeSelf=value;
        public void SendMessage(string methodName){foreach(var c in components.ToArray())SendTo(c,methodName);}
        private static void SendTo(Component c,string method)=>c.GetType().GetMethod(method,Flags,System.Type.EmptyTypes)?.Invoke(c,null);
    }
    public class Transform:Component
    {
        private Transform parentTransform;
        public readonly System.Collections.Generic.List<Transform> children=new();
        public Vector3 localScale=Vector3.one;
        public Transform parent{get=>parentTransform;set{parentTransform?.children.Remove(this);parentTransform=value;value?.children.Add(this);}}
    }
    /// <summary>
    /// rect follows sizeDelta alone; in Unity it also depends on the anchors and the parent's size.
    /// </summary>
    public sealed class RectTransform:Transform{public Vector2 pivot,sizeDelta;public Rect rect=>new(){size=sizeDelta};}
    public struct Rect{public Vector2 size;}
    public struct Vector2{public float x,y;public Vector2(float x,float y){this.x=x;this.y=y;}public static Vector2 zero=>new();}
    public struct Vector3
    {
        public float x,y,z;public Vector3(float x,float y,float z){this.x=x;this.y=y;this.z=z;}
        public static Vector3 one=>new(1,1,1);
        public static Vector3 operator*(Vector3 v,float f)=>new(v.x*f,v.y*f,v.z*f);
    }
    public struct Color{public float r,g,b;public Color(float r,float g,float b){this.r=r;this.g=g;this.b=b;}public static Color black=>new(0,0,0);}
    public static class Mathf{public static float Min(float a,float b)=>System.Math.Min(a,b);}
    public sealed class Font:Object{}
    public static class Time{public static float unscaledTime;}
    public enum KeyCode{None,Escape,F7}
    public static class Input{public static KeyCode down;public static bool GetKeyDown(KeyCode key)=>key!=KeyCode.None&&key==down;}
    public enum RenderMode{ScreenSpaceOverlay}
    public enum TextAnchor{UpperLeft}
    public sealed class Canvas:Component{public RenderMode renderMode;public int sortingOrder;}
}
namespace UnityEngine.SceneManagement
{
    public struct Scene{public string name;}
    /// <summary>
    /// Switches the active scene name at once and loads nothing; Unity loads the scene in the next
    /// frame and destroys the old scene's objects.
    /// </summary>
    public static class SceneManager{private static string active="";public static Scene GetActiveScene()=>new(){name=active};public static void LoadScene(string name)=>active=name;}
}
namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public class UnityEvent{private UnityAction listeners;public void AddListener(UnityAction action)=>listeners+=action;public void Invoke()=>listeners?.Invoke();}
}
namespace UnityEngine.UI
{
    public sealed class CanvasScaler:Component{public enum ScaleMode{ScaleWithScreenSize}public ScaleMode uiScaleMode;public Vector2 referenceResolution;public float matchWidthOrHeight;}
    public sealed class GraphicRaycaster:Component{}
    public sealed class Text:Component{public string text="";public TextAnchor alignment;public bool supportRichText=true,raycastTarget=true;}
    public sealed class Button:Component{public bool interactable=true;public readonly Events.UnityEvent onClick=new();}
}
