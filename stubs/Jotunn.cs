// Stand-in for the Jotunn library: its attributes, the events by which it tells a plug-in that items are
// registered or that the server's settings arrived (the host raises them), and its GUI helpers.
using System.Linq;using UnityEngine;using UnityEngine.UI;
namespace Jotunn{public static class Main{public const string ModGuid="com.jotunn.jotunn";}}
namespace Jotunn.Configs{public sealed class ConfigurationManagerAttributes{public bool? IsAdminOnly;}}
namespace Jotunn.Utils
{
    public enum CompatibilityLevel{EveryoneMustHaveMod}
    public enum VersionStrictness{Patch}
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public sealed class NetworkCompatibilityAttribute:System.Attribute{public NetworkCompatibilityAttribute(CompatibilityLevel level,VersionStrictness strictness){}}
}
namespace Jotunn.Managers
{
    public static class ItemManager
    {
        public static event System.Action OnItemsRegistered,OnItemsRegisteredFejd;
        /// <summary>The host calls these once the world's, or the start screen's, ObjectDB holds its items.</summary>
        public static void RegisterItems()=>OnItemsRegistered?.Invoke();
        public static void RegisterItemsFejd()=>OnItemsRegisteredFejd?.Invoke();
    }
    public sealed class ConfigurationSynchronizationEventArgs:System.EventArgs{}
    public static class SynchronizationManager
    {
        public static event System.EventHandler<ConfigurationSynchronizationEventArgs> OnConfigurationSynchronized;
        /// <summary>The host calls this after it has set the server's values.</summary>
        public static void Synchronize()=>OnConfigurationSynchronized?.Invoke(null,new());
    }
    public sealed class GUIManager
    {
        public static GUIManager Instance{get;}=new();
        public static bool InputBlocked{get;private set;}
        public Font AveriaSerif{get;}=new();
        /// <summary>A dedicated server is started with -batchmode and has no interface.</summary>
        public static bool IsHeadless()=>System.Environment.GetCommandLineArgs().Contains("-batchmode");
        public static void BlockInput(bool block)=>InputBlocked=block;
        public GameObject CreateWoodpanel(Transform parent,Vector2 anchorMin,Vector2 anchorMax,Vector2 position,float width,float height,bool draggable)=>Make("Woodpanel",parent,width,height);
        public GameObject CreateText(string text,Transform parent,Vector2 anchorMin,Vector2 anchorMax,Vector2 position,Font font,int fontSize,Color color,bool outline,Color outlineColor,float width,float height,bool addContentSizeFitter)
        {
            GameObject go=Make("Text",parent,width,height);go.AddComponent<Text>().text=text;return go;
        }
        public GameObject CreateButton(string text,Transform parent,Vector2 anchorMin,Vector2 anchorMax,Vector2 position,float width,float height)
        {
            GameObject go=Make("Button",parent,width,height);go.AddComponent<Button>();
            CreateText(text,go.transform,anchorMin,anchorMax,Vector2.zero,AveriaSerif,16,Color.black,false,Color.black,width,height,false);return go;
        }
        private static GameObject Make(string name,Transform parent,float width,float height)
        {
            GameObject go=new(name,typeof(RectTransform));go.transform.parent=parent;((RectTransform)go.transform).sizeDelta=new(width,height);return go;
        }
    }
}
