/*
 * Integration tests that load the plug-in in a Host, take it from the start screen into a world,
 * and check recipe and feast amounts, the settings file and the menu panel. Every test begins
 * without a BepInEx folder, so settings start at their defaults. Dispose unloads the plug-in and
 * hides the console again. The helpers read amounts as the yield followed by each ingredient
 * amount, and they find panel texts and buttons among live engine objects.
 */
using HarmonyLib;using Jotunn.Managers;using System.Linq;using UnityEngine;using UnityEngine.UI;using VikingMeals.Example;using Xunit;
// The plug-in, the engine's objects and the settings file are shared state.
[assembly:CollectionBehavior(DisableTestParallelization=true)]
namespace VikingMeals.Tests;
public sealed class PluginTests:System.IDisposable
{
    private const string Settings="BepInEx/config/"+Plugin.Guid+".cfg";
    private readonly Host host=new();
    public PluginTests(){if(System.IO.Directory.Exists("BepInEx"))System.IO.Directory.Delete("BepInEx",true);}
    public void Dispose(){host.Dispose();Console.m_visible=false;}
    private void World(){host.StartScreen();ItemManager.RegisterItemsFejd();host.EnterWorld();}
    private int[] Amounts(string item){var recipe=host.Prefabs.m_recipes.Single(r=>r.m_item.name==item);return recipe.m_resources.Select(r=>r.m_amount).Prepend(recipe.m_amount).ToArray();}
    private int[] FeastCosts=>host.Feast.m_resources.Select(r=>r.m_amount).ToArray();
    /// <summary>
    /// Bind returns the entry already bound under that key, so value only serves as a default when
    /// the plug-in has not bound it yet. Setting Value saves the file and raises SettingChanged.
    /// </summary>
    private BepInEx.Configuration.ConfigEntry<T> Setting<T>(string key,T value)=>host.Plugin!.GetComponent<Plugin>().Config.Bind("Server",key,value,"");
    private static Text[] Texts=>Resources.FindObjectsOfTypeAll<Text>();
    private static Text Status=>Texts.Single(t=>t.text.Contains("preset below")||t.text.Contains("locked here"));
    private static GameObject Panel=>Texts.Single(t=>t.text.StartsWith("Sensible servings")).transform.parent.gameObject;
    /// <summary>
    /// Single(b=&gt;b) relies on Object's implicit bool, so texts whose parent has no live Button
    /// are dropped.
    /// </summary>
    private static Button Choice(string label)=>Texts.Where(t=>t.text==label).Select(t=>t.transform.parent.GetComponent<Button>()).Single(b=>b);
    [Fact]
    public void LoadWritesTheFourSettingsWithTheirDefaults()
    {
        host.StartScreen();
        string text=System.IO.File.ReadAllText(Settings);
        Assert.Contains("[Server]",text);Assert.Contains("Enabled = True",text);Assert.Contains("Preset = Balanced",text);Assert.Contains("RecipeOverrides = \n",text);
        Assert.Contains("[Interface]",text);Assert.Contains("OpenMenu = F7",text);
    }
    [Fact]
    public void AWorldAdjustsFoodAndFeastsUnderThePresetOnce()
    {
        World();
        // Balanced turns Sausages' original 1,6,4,10 into 2,3,2,4, the platter's 1,8,5,6 into
        // 1,3,2,4, and the feast's 5,10,2,8 into 2,3,2,4.
        Assert.Equal(new[]{2,3,2,4},Amounts("Sausages"));Assert.Equal(new[]{3,3,2,2},Amounts("CarrotSoup"));Assert.Equal(new[]{2,4},Amounts("BreadDough"));
        Assert.Equal(new[]{1,3,2,4},Amounts("FeastPlatter"));Assert.Equal(new[]{2,3,2,4},FeastCosts);
        Assert.Equal(new[]{1,1,1},Amounts("GrilledSnack"));Assert.Equal(new[]{1,6},Amounts("Club"));
        // Registering again and running frames leaves the amounts unchanged, so a second
        // adjustment is never applied on top of the first.
        ItemManager.RegisterItems();host.Frames(2);
        Assert.Equal(new[]{2,3,2,4},Amounts("Sausages"));Assert.Equal(new[]{2,3,2,4},FeastCosts);
    }
    [Fact]
    public void OverridesSetAbsoluteAmountsAndInvalidTextLeavesThePresetAlone()
    {
        // Written before loading, so the ConfigFile constructor reads the override and Bind takes
        // the file's value over the empty default.
        System.IO.Directory.CreateDirectory("BepInEx/config");System.IO.File.WriteAllText(Settings,"[Server]\nRecipeOverrides = CarrotSoup=6;Sausages:RawMeat=5\n");
        World();
        Assert.Equal(new[]{6,3,2,2},Amounts("CarrotSoup"));Assert.Equal(new[]{2,5,2,4},Amounts("Sausages"));
        // An amount of 0 makes the whole text invalid, so both the soup and the sausages fall back
        // to their Balanced values.
        Setting("RecipeOverrides","").Value="CarrotSoup=0";host.Frame();
        Assert.Equal(new[]{3,3,2,2},Amounts("CarrotSoup"));Assert.Equal(new[]{2,3,2,4},Amounts("Sausages"));
        Assert.EndsWith("\nInvalid overrides: Use ItemPrefab=1..100 or ItemPrefab:IngredientPrefab=1..100, separated by semicolons.",Status.text);
    }
    [Fact]
    public void DisablingRestoresTheOriginalAmounts()
    {
        World();Setting("Enabled",true).Value=false;host.Frame();
        Assert.Equal(new[]{1,6,4,10},Amounts("Sausages"));Assert.Equal(new[]{1,8,5,6},Amounts("FeastPlatter"));Assert.Equal(new[]{5,10,2,8},FeastCosts);
    }
    [Fact]
    public void ThePanelChoosesTheNextPresetOnTheStartScreenAndIsLockedInAWorld()
    {
        host.StartScreen();ItemManager.RegisterItemsFejd();host.Frame();
        Assert.False(Panel.activeSelf);
        // While the console is visible, F7 leaves the panel closed.
        Console.m_visible=true;host.Frame(KeyCode.F7);Assert.False(Panel.activeSelf);Console.m_visible=false;
        Choice("Viking Meals").onClick.Invoke();host.Frame();
        Assert.True(Panel.activeSelf);Assert.False(Choice("Viking Meals").gameObject.activeSelf);Assert.False(GUIManager.InputBlocked);
        Assert.True(Choice("Generous").interactable);Choice("Generous").onClick.Invoke();
        Assert.Contains("Preset = Generous",System.IO.File.ReadAllText(Settings));
        host.Frame(KeyCode.Escape);Assert.False(Panel.activeSelf);
        host.EnterWorld();
        // Generous, chosen on the start screen, turns Sausages' 1,6,4,10 into 3,2,1,3.
        Assert.Equal(new[]{3,2,1,3},Amounts("Sausages"));
        host.Frame(KeyCode.F7);
        Assert.True(Panel.activeSelf);Assert.True(GUIManager.InputBlocked);Assert.False(Choice("Light").interactable);Assert.Contains("World settings are locked here.",Status.text);
        host.Frame(KeyCode.Escape);Assert.False(Panel.activeSelf);Assert.False(GUIManager.InputBlocked);
    }
    [Fact]
    public void ServerValuesApplyAsSoonAsTheyArrive()
    {
        World();Setting("Preset",Preset.Balanced).Value=Preset.Light;SynchronizationManager.Synchronize();
        // Light gives Sausages 2,4,3,6 right after synchronizing, with no frame in between.
        Assert.Equal(new[]{2,4,3,6},Amounts("Sausages"));
    }
    [Fact]
    public void ACopiedDatabaseOrAWokenWorldSceneIsAdjustedAgain()
    {
        World();Recipe soup=host.Prefabs.m_recipes[1];
        soup.m_amount=1;ObjectDB.instance.CopyOtherDB(host.Prefabs);host.Frame();Assert.Equal(3,soup.m_amount);
        soup.m_amount=1;new GameObject("ZNetScene").AddComponent<ZNetScene>();host.Frame();Assert.Equal(3,soup.m_amount);
        // A frame with neither trigger does not adjust again, so the 1 stays.
        soup.m_amount=1;host.Frame();Assert.Equal(1,soup.m_amount);
    }
    [Fact]
    public void UnloadingRestoresEveryAmountAndRemovesThePatches()
    {
        World();host.Quit();
        Assert.Equal(new[]{1,6,4,10},Amounts("Sausages"));Assert.Equal(new[]{1,3,2,3},Amounts("CarrotSoup"));Assert.Equal(new[]{5,10,2,8},FeastCosts);
        Assert.False(Harmony.HasAnyPatches(Plugin.Guid));
    }
}
