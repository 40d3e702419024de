/*
 * Runs as a plugin that rewrites food-recipe yields and costs and feast build costs through
 * MealRules. It also shows a small settings panel. Config edits, item registration, config sync
 * and two Harmony postfixes set the dirty flag, and Update re-runs Apply about once a second.
 * Apply always recomputes from the amounts captured the first time each recipe or feast was seen,
 * so changing presets never compounds. OnDestroy writes those captured amounts back.
 */
using BepInEx;using BepInEx.Configuration;using HarmonyLib;using Jotunn.Configs;using Jotunn.Managers;using Jotunn.Utils;using System.Linq;using UnityEngine;using UnityEngine.SceneManagement;using UnityEngine.UI;
namespace VikingMeals;
/// <summary>
/// Every player must run the mod with matching versions up to patch level, because recipe amounts
/// differ between players who have it and those who don't.
/// </summary>
[BepInPlugin(Guid,"Viking Meals","1.1.4")][BepInDependency(Jotunn.Main.ModGuid,"2.30.2")][NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod,VersionStrictness.Patch)]
public sealed class Plugin:BaseUnityPlugin
{
    public const string Guid="com.renrodex.vikingmeals";
    /// <summary>
    /// nextScan throttles the recipe scan in Update to one check per second of unscaled time.
    /// </summary>
    private ConfigEntry<Preset>? preset;private ConfigEntry<bool>? mealsEnabled;private ConfigEntry<string>? overrides;private ConfigEntry<KeyboardShortcut>? shortcut;private float nextScan;
    /// <summary>
    /// Keyed by the Recipe object. Each entry is its first-seen yield and costs, and later passes
    /// read from it.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<Recipe,Original> originals=new();
    /// <summary>
    /// Holds each feast piece's first-seen resource amounts, in resource order.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<Piece,int[]> feastOriginals=new();
    /// <summary>
    /// dirty starts true so the first scan with a loaded ObjectDB applies the rules.
    /// </summary>
    private bool dirty=true;private Harmony? harmony;private string error="";private string report="Recipes load when you enter a world.";
    /// <summary>
    /// uiScene is the scene the canvas was built in. nextUi delays rebuilding for 5 seconds after a
    /// UI exception.
    /// </summary>
    private GameObject? uiRoot,panel,menuButton;private Text? status,footer;private Button[]? choices;private bool open,blocked;private float nextUi;private string? uiScene;
    /// <summary>
    /// Lets the static Harmony patch classes reach the running plugin. It is null before Awake and
    /// after OnDestroy.
    /// </summary>
    private static Plugin? Instance;
    /// <summary>
    /// Called every frame from Update. Skipped on headless instances and during the retry delay.
    /// </summary>
    private void TickUi()
    {
        if(GUIManager.IsHeadless()||Time.unscaledTime<nextUi)return;
        try
        {
            string scene=SceneManager.GetActiveScene().name;
            if(uiRoot&&scene!=uiScene)
            {
                // Rebuild once per scene rather than leaving a stale/invisible panel.
                DisposeUi();
            }
            // The font is needed by Label, so building waits until the GUI assets are loaded.
            if(GUIManager.Instance.AveriaSerif==null)return;
            if(!uiRoot){BuildUi();uiScene=scene;}
            // Treated as the title screen when the start screen exists and no local player is
            // spawned.
            bool title=FejdStartup.instance&&!Player.m_localPlayer;
            menuButton!.SetActive(title&&!open);
            // The shortcut is ignored while the console or chat has focus, so typing the key there
            // doesn't toggle the panel.
            if(shortcut!.Value.IsDown()&&!Console.IsVisible()&&(!Chat.instance||!Chat.instance.HasFocus()))open=!open;
            if(open&&Input.GetKeyDown(KeyCode.Escape))open=false;
            panel!.SetActive(open);
            bool shouldBlock=open&&!title;
            // BlockInput is only called when the wanted state changes, so each block is matched by
            // one release here or in DisposeUi.
            if(blocked!=shouldBlock){GUIManager.BlockInput(shouldBlock);blocked=shouldBlock;}
            // Presets can only be picked with no network session, or on the title screen without a
            // running game. Otherwise the server's values rule.
            bool configurable=!ZNet.instance||(title&&!Game.instance);
            foreach(var b in choices!)b.interactable=configurable;
            if(footer)footer.text="RenroDex · "+shortcut.Value+" to open · Escape to close";
            status!.text=report+"\n"+(configurable?"Choose your next world's preset below.":"World settings are locked here. Edit server config, restart and reconnect.")+(error==""?"":"\n"+error);
            var size=((RectTransform)uiRoot.transform).rect.size;
            // Shrinks the 760x550 panel to fit the canvas with 16 units spare on each side, never
            // enlarging it. For example, a 700x500 rect gives min(668/760, 468/550), about 0.85.
            if(size.x>32&&size.y>32)
                panel.transform.localScale=Vector3.one*Mathf.Min(1,Mathf.Min((size.x-32)/760f,(size.y-32)/550f));
        }
        catch(System.Exception exception)
        {
            // Any exception tears the UI down and waits 5 seconds before building it again.
            Logger.LogError("Viking Meals interface will retry: "+exception.Message);
            DisposeUi();nextUi=Time.unscaledTime+5;
        }
    }
    private void BuildUi()
    {
        // Overlay canvas with a high sorting order so it draws above the game's own UI, scaled
        // against a 1920x1080 reference.
        uiRoot=new("VikingMeals UI",typeof(RectTransform),typeof(Canvas),typeof(CanvasScaler),typeof(GraphicRaycaster));
        Canvas canvas=uiRoot.GetComponent<Canvas>();
        canvas.renderMode=RenderMode.ScreenSpaceOverlay;canvas.sortingOrder=30900;
        CanvasScaler scaler=uiRoot.GetComponent<CanvasScaler>();
        scaler.uiScaleMode=CanvasScaler.ScaleMode.ScaleWithScreenSize;
        scaler.referenceResolution=new(1920,1080);scaler.matchWidthOrHeight=.5f;
        Vector2 middle=new(.5f,.5f);
        panel=GUIManager.Instance.CreateWoodpanel(uiRoot.transform,middle,middle,Vector2.zero,760,550,false);((RectTransform)panel.transform).pivot=middle;
        Label("Viking Meals",30,-24,700,48,32);
        Label("Sensible servings for hungry Vikings",30,-80,700,36,23);
        Label("Smaller ingredient bills. Enough food to share.\n\nLight         Meals x1.5 · soups and stews x2\nBalanced   Meals x2 · soups and stews x3\nGenerous   Meals x3 · soups and stews x4\n\nFood stats, unlocks and station levels stay the same.\nHigh ingredient costs are reduced; feasts are included.\nSimple spit cooking and fish-quality yields stay native.",30,-130,700,210,20);
        status=Label("",30,-345,700,76,17);
        // Button i maps to the Preset in declaration order (Light, Balanced, Generous) at x 30,
        // 265 and 500. Each button captures its own selected value, and a click saves the config
        // and marks the recipes dirty.
        choices=new Button[3];for(int i=0;i<3;i++){Preset selected=(Preset)i;choices[i]=Button(panel,selected.ToString(),30+i*235,-430,220,40,()=>{preset!.Value=selected;Config.Save();dirty=true;report=selected+" selected · enter a world to apply";});}
        Button(panel,"Close",550,-490,180,38,()=>open=false);
        footer=Label("",30,-497,500,30,17);
        // Pause menus change the game themselves. Keep the fallback opener on the title/options background only.
        menuButton=Button(uiRoot,"Viking Meals",24,-76,200,42,()=>open=true).gameObject;
        panel.SetActive(false);
    }
    /// <summary>
    /// Anchored at the panel's top-left, so y values are negative offsets downward. Rich text is
    /// off so report text shows literally, and raycasts are off so labels don't swallow clicks.
    /// </summary>
    private Text Label(string value,float x,float y,float width,float height,int size)
    {
        Vector2 anchor=new(0,1);
        GameObject text=GUIManager.Instance.CreateText(value,panel!.transform,anchor,anchor,new(x,y),GUIManager.Instance.AveriaSerif,size,new(.94f,.88f,.73f),false,Color.black,width,height,false);
        ((RectTransform)text.transform).pivot=anchor;
        Text component=text.GetComponent<Text>();component.alignment=TextAnchor.UpperLeft;component.supportRichText=false;component.raycastTarget=false;
        return component;
    }
    /// <summary>
    /// Uses the same top-left anchoring as Label, but the caller chooses the parent.
    /// </summary>
    private Button Button(GameObject parent,string value,float x,float y,float width,float height,UnityEngine.Events.UnityAction action)
    {
        Vector2 anchor=new(0,1);GameObject go=GUIManager.Instance.CreateButton(value,parent.transform,anchor,anchor,new(x,y),width,height);((RectTransform)go.transform).pivot=anchor;
        Button button=go.GetComponent<Button>();button.onClick.AddListener(action);return button;
    }
    private void DisposeUi()
    {
        // The input block is released before the canvas is destroyed, so the game is never left
        // blocked.
        if(blocked){GUIManager.BlockInput(false);blocked=false;}
        if(uiRoot)Destroy(uiRoot);
        // Reset to closed so a rebuilt panel starts hidden.
        uiRoot=null;open=false;
    }
    private void Awake()
    {
        // Admin-only entries let Jotunn treat the Server section as server-controlled. The
        // shortcut stays a local setting.
        var admin=new ConfigurationManagerAttributes { IsAdminOnly=true };
        mealsEnabled=Config.Bind("Server","Enabled",true,new ConfigDescription("Enable recipe adjustments. Server controlled; restart server and reconnect clients after edits.",null,admin));
        preset=Config.Bind("Server","Preset",Preset.Balanced,new ConfigDescription("Light: yield x1.5/pots x2, ingredient caps 6 staples/4 protein/3 prepared food or seasoning. Balanced: x2/pots x3; caps 4/3/2. Generous: x3/pots x4; caps 3/2/1. Existing lower costs stay lower.",null,admin));
        overrides=Config.Bind("Server","RecipeOverrides","",new ConfigDescription("Absolute quantities: CarrotSoup=6;CarrotSoup:Carrot=2. Semicolon separated, 1..100. Use prefab names. Restart server and reconnect after edits.",null,admin));
        shortcut=Config.Bind("Interface","OpenMenu",new KeyboardShortcut(KeyCode.F7),"Open Viking Meals settings and help.");
        Config.SettingChanged+=Changed;
        // Registration and sync apply at once rather than waiting for the next one-second scan.
        ItemManager.OnItemsRegistered+=Registered;ItemManager.OnItemsRegisteredFejd+=Registered;SynchronizationManager.OnConfigurationSynchronized+=Synced;
        // Instance is set after patching, and the postfixes check it before use.
        harmony=new(Guid);harmony.PatchAll(typeof(Plugin).Assembly);Instance=this;
        Logger.LogInfo("Viking Meals 1.1.4 loaded; game "+global::Version.GetVersionString(false));
    }
    /// <summary>
    /// Any setting change, including the shortcut, forces a reapply on the next scan.
    /// </summary>
    private void Changed(object sender,SettingChangedEventArgs e)=>dirty=true;
    private void Registered(){dirty=true;Apply();}
    private void Synced(object? sender,ConfigurationSynchronizationEventArgs e){dirty=true;Apply();}
    private void Update()
    {
        if(Time.unscaledTime>=nextScan)
        {
            nextScan=Time.unscaledTime+1;
            // Also applies when ObjectDB holds a live recipe not yet in originals, which catches
            // recipes added since the last pass.
            if(dirty||(ObjectDB.instance&&ObjectDB.instance.m_recipes.Any(r=>r&&r.m_item&&!originals.ContainsKey(r))))Apply();
        }
        TickUi();
    }
    private void Apply()
    {
        // Returns with dirty still set, so the scan keeps retrying until recipes exist.
        if(!ObjectDB.instance||ObjectDB.instance.m_recipes.Count==0)return;
        MealRules rules;
        try{rules=new(overrides!.Value);error="";}
        catch(System.Exception e){error="Invalid overrides: "+e.Message;Logger.LogWarning(error+" Using preset without overrides.");rules=new("");}
        var prepared=new System.Collections.Generic.HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
        foreach(var station in Resources.FindObjectsOfTypeAll<CookingStation>())
            foreach(var conversion in station.m_conversion)
                if(conversion.m_from&&conversion.m_to&&IsFood(conversion.m_to))prepared.Add(conversion.m_from.name);
        // The Clone filter keeps only the feast prefabs, not placed copies.
        var feasts=Resources.FindObjectsOfTypeAll<Feast>().Select(f=>f.GetComponent<Piece>()).Where(p=>p&&!p.name.EndsWith("(Clone)",System.StringComparison.Ordinal)).ToArray();
        // Non-food feast ingredients. Recipes producing them get cost caps but keep their original
        // yield.
        var ingredients=new System.Collections.Generic.HashSet<string>(feasts.SelectMany(p=>p.m_resources).Where(r=>r.m_resItem&&!IsFood(r.m_resItem)).Select(r=>r.m_resItem.name),System.StringComparer.OrdinalIgnoreCase);
        // Food or cooking-station inputs made by recipes. Classify treats them as PreparedMeal
        // instead of Staple.
        var preparedMeals=new System.Collections.Generic.HashSet<string>(ObjectDB.instance.m_recipes.Where(r=>r&&r.m_item&&(IsFood(r.m_item)||prepared.Contains(r.m_item.name))).Select(r=>r.m_item.name),System.StringComparer.OrdinalIgnoreCase);
        int recipes=0;
        foreach(var recipe in ObjectDB.instance.m_recipes)
        {
            if(!recipe||!recipe.m_item)continue;
            if(!originals.TryGetValue(recipe,out var old))originals.Add(recipe,old=new(){Amount=recipe.m_amount,Costs=recipe.m_resources.Select(r=>r.m_amount).ToArray()});
            // If the resource count differs from the capture, the indices no longer line up, so
            // the recipe is left alone.
            if(!recipe.m_enabled||old.Costs.Length!=recipe.m_resources.Length)continue;
            if(!IsFood(recipe.m_item)&&!prepared.Contains(recipe.m_item.name)&&!ingredients.Contains(recipe.m_item.name))continue;
            // Yield goes back to the original when disabled, for one-ingredient recipes and for
            // feast ingredients.
            recipe.m_amount=mealsEnabled!.Value&&!recipe.m_requireOnlyOneIngredient&&!ingredients.Contains(recipe.m_item.name)?rules.Yield(recipe.m_item.name,old.Amount,recipe.m_item.m_itemData.m_shared.m_maxStackSize,preset!.Value):old.Amount;
            for(int i=0;i<old.Costs.Length;i++)
            {
                var requirement=recipe.m_resources[i];
                // Each cost is recomputed from its captured original, so repeated passes give the
                // same result. An entry without an item keeps its original.
                requirement.m_amount=mealsEnabled.Value&&requirement.m_resItem!=null?rules.Cost(recipe.m_item.name,requirement.m_resItem.name,old.Costs[i],preset!.Value,MealRules.Classify(requirement.m_resItem.name,preparedMeals.Contains(requirement.m_resItem.name))):old.Costs[i];
            }
            recipes++;
        }
        foreach(var feast in feasts)
        {
            // The feast's name serves as the item key, so "FeastName:Ingredient" overrides reach
            // feast costs. The feast yield is never touched.
            if(!feastOriginals.TryGetValue(feast,out var old))feastOriginals.Add(feast,old=feast.m_resources.Select(r=>r.m_amount).ToArray());
            if(old.Length!=feast.m_resources.Length)continue;
            for(int i=0;i<old.Length;i++)
            {
                var requirement=feast.m_resources[i];
                requirement.m_amount=mealsEnabled!.Value&&requirement.m_resItem!=null?rules.Cost(feast.name,requirement.m_resItem.name,old[i],preset!.Value,MealRules.Classify(requirement.m_resItem.name,preparedMeals.Contains(requirement.m_resItem.name))):old[i];
            }
        }
        // Cleared only after a full pass. The count includes recipes visited while disabled.
        dirty=false;report=mealsEnabled!.Value?preset!.Value+" · "+recipes+" food recipes adjusted":"Disabled · original recipe quantities restored";Logger.LogInfo(report);
    }
    /// <summary>
    /// Counts as food only with both a positive food value and a positive burn time. Null or
    /// destroyed items are not food.
    /// </summary>
    private static bool IsFood(ItemDrop? item) => item&&item!.m_itemData.m_shared.m_food>0&&item.m_itemData.m_shared.m_foodBurnTime>0;
    private void OnDestroy()
    {
        Config.SettingChanged-=Changed;ItemManager.OnItemsRegistered-=Registered;ItemManager.OnItemsRegisteredFejd-=Registered;SynchronizationManager.OnConfigurationSynchronized-=Synced;
        // Writes back captured yields and costs for every recipe still alive, up to the shorter of
        // the two arrays.
        foreach(var kv in originals)if(kv.Key){kv.Key.m_amount=kv.Value.Amount;for(int i=0;i<System.Math.Min(kv.Value.Costs.Length,kv.Key.m_resources.Length);i++)kv.Key.m_resources[i].m_amount=kv.Value.Costs[i];}
        foreach(var kv in feastOriginals)if(kv.Key)for(int i=0;i<System.Math.Min(kv.Value.Length,kv.Key.m_resources.Length);i++)kv.Key.m_resources[i].m_amount=kv.Value[i];
        DisposeUi();harmony?.UnpatchSelf();Instance=null;
    }
    /// <summary>
    /// Snapshot of a recipe's first-seen yield and per-resource costs.
    /// </summary>
    private sealed class Original{public int Amount;public int[] Costs=new int[0];}
    [HarmonyPatch(typeof(ObjectDB),nameof(ObjectDB.CopyOtherDB))]
    private static class DatabaseCopied{private static void Postfix(){if(Instance)Instance!.dirty=true;}}
    [HarmonyPatch(typeof(ZNetScene),"Awake")]
    private static class WorldReady{private static void Postfix(){if(Instance)Instance!.dirty=true;}}
}
