// Stand-in for the BepInEx mod loader: the plug-in attributes, the base class with its settings file
// and log, and the settings file itself. The host loads a plug-in by adding it to a GameObject.
using System.Linq;
namespace BepInEx
{
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public sealed class BepInPlugin:System.Attribute{public readonly string GUID,Name;public BepInPlugin(string guid,string name,string version){GUID=guid;Name=name;}}
    [System.AttributeUsage(System.AttributeTargets.Class,AllowMultiple=true)]
    public sealed class BepInDependency:System.Attribute{public BepInDependency(string guid,string minimumVersion){}}
    public abstract class BaseUnityPlugin:UnityEngine.MonoBehaviour
    {
        public Configuration.ConfigFile Config{get;}
        protected Logging.ManualLogSource Logger{get;}
        protected BaseUnityPlugin()
        {
            var info=(BepInPlugin)System.Attribute.GetCustomAttribute(GetType(),typeof(BepInPlugin));
            Config=new(System.IO.Path.Combine("BepInEx","config",info.GUID+".cfg"));Logger=new(info.Name);
        }
    }
}
namespace BepInEx.Logging
{
    public sealed class ManualLogSource(string sourceName)
    {
        public void LogInfo(object data)=>Log("Info   ",data);
        public void LogWarning(object data)=>Log("Warning",data);
        public void LogError(object data)=>Log("Error  ",data);
        private void Log(string level,object data)=>System.Console.WriteLine("["+level+":"+sourceName+"] "+data);
    }
}
namespace BepInEx.Configuration
{
    public sealed class ConfigFile
    {
        private readonly string path;
        private readonly System.Collections.Generic.Dictionary<string,string> read=new();
        private readonly System.Collections.Generic.Dictionary<string,ConfigEntryBase> entries=new();
        public event System.EventHandler<SettingChangedEventArgs> SettingChanged;
        public ConfigFile(string path)
        {
            this.path=path;string section="";
            if(System.IO.File.Exists(path))foreach(string line in System.IO.File.ReadAllLines(path).Select(l=>l.Trim()))
            {
                if(line.StartsWith('[')&&line.EndsWith(']'))section=line[1..^1];
                else if(!line.StartsWith('#')&&line.Split('=',2) is [string key,string value])read[section+"."+key.Trim()]=value.Trim();
            }
        }
        public ConfigEntry<T> Bind<T>(string section,string key,T defaultValue,string description)=>Bind(section,key,defaultValue,new ConfigDescription(description));
        /// <summary>Returns the entry already bound under that key, else a new one holding the file's value, and saves.</summary>
        public ConfigEntry<T> Bind<T>(string section,string key,T defaultValue,ConfigDescription description)
        {
            string id=section+"."+key;if(entries.TryGetValue(id,out var bound))return (ConfigEntry<T>)bound;
            var entry=new ConfigEntry<T>(this,section,key,description.Description,read.TryGetValue(id,out string text)?Parse<T>(text):defaultValue);
            entries.Add(id,entry);Save();return entry;
        }
        private static T Parse<T>(string text)=>(T)(typeof(T).IsEnum?System.Enum.Parse(typeof(T),text,true):typeof(T)==typeof(KeyboardShortcut)?new KeyboardShortcut(System.Enum.Parse<UnityEngine.KeyCode>(text,true)):System.Convert.ChangeType(text,typeof(T),System.Globalization.CultureInfo.InvariantCulture));
        public void Save()
        {
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            System.IO.File.WriteAllLines(path,entries.Values.GroupBy(e=>e.Section).SelectMany(g=>g.SelectMany(e=>new[]{"## "+e.Description,e.Key+" = "+e.BoxedValue,""}).Prepend("["+g.Key+"]")));
        }
        // Like BepInEx, a changed value is saved at once.
        internal void OnChanged(){Save();SettingChanged?.Invoke(this,new SettingChangedEventArgs());}
    }
    public abstract class ConfigEntryBase(string section,string key,string description)
    {
        public string Section=>section;public string Key=>key;public string Description=>description;
        public abstract object BoxedValue{get;}
    }
    public sealed class ConfigEntry<T>:ConfigEntryBase
    {
        private readonly ConfigFile file;private T value;
        internal ConfigEntry(ConfigFile file,string section,string key,string description,T value):base(section,key,description){this.file=file;this.value=value;}
        public override object BoxedValue=>value;
        public T Value{get=>value;set{if(Equals(this.value,value))return;this.value=value;file.OnChanged();}}
    }
    /// <summary>
    /// Drops acceptable values and tags; in BepInEx they stay on the description, and a value range
    /// clamps what is set.
    /// </summary>
    public sealed class ConfigDescription{public readonly string Description;public ConfigDescription(string description,object acceptableValues=null,params object[] tags)=>Description=description;}
    /// <summary>
    /// Empty here; BepInEx's version names the changed entry.
    /// </summary>
    public sealed class SettingChangedEventArgs:System.EventArgs{}
    /// <summary>
    /// Holds a main key only; BepInEx's shortcut also takes modifier keys that must be held for
    /// IsDown.
    /// </summary>
    public readonly struct KeyboardShortcut(UnityEngine.KeyCode mainKey)
    {
        public bool IsDown()=>UnityEngine.Input.GetKeyDown(mainKey);
        public override string ToString()=>mainKey.ToString();
    }
}
