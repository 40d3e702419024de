using Jotunn.Managers;using System.Linq;using UnityEngine;using UnityEngine.SceneManagement;
namespace VikingMeals.Example;
/// <summary>
/// Does the host's part in place of the game, BepInEx and Jotunn: it loads the plug-in, gives it a
/// recipe database on the start screen and in a world, and runs its frames.
/// </summary>
public sealed class Host:System.IDisposable
{
    /// <summary>The game's prefabs, which every ObjectDB copies its recipes from.</summary>
    public readonly ObjectDB Prefabs;
    public readonly Piece Feast;
    public GameObject? Plugin;
    private readonly System.Collections.Generic.List<GameObject> scene=new();
    public Host()
    {
        ItemDrop barley=Item("Barley",false),carrot=Item("Carrot",true),mushroom=Item("Mushroom",true),honey=Item("Honey",true),meat=Item("RawMeat",false),fish=Item("RawFish",false),thistle=Item("Thistle",false),wood=Item("Wood",false);
        ItemDrop soup=Item("CarrotSoup",true),dough=Item("BreadDough",false),platter=Item("FeastPlatter",false);
        Prefabs=new GameObject("ObjectDB").AddComponent<ObjectDB>();
        Prefabs.m_recipes.AddRange(new[]{Recipe(Item("Sausages",true),(meat,6),(thistle,4),(barley,10)),Recipe(soup,(carrot,3),(mushroom,2),(honey,3)),Recipe(dough,(barley,10)),
            Recipe(Item("GrilledSnack",true),(meat,1),(fish,1)),Recipe(platter,(meat,8),(honey,5),(carrot,6)),Recipe(Item("Club",false),(wood,6))});
        Prefabs.m_recipes[3].m_requireOnlyOneIngredient=true;
        new GameObject("Oven").AddComponent<CookingStation>().m_conversion.Add(new(){m_from=dough,m_to=Item("Bread",true)});
        Feast=new GameObject("FeastTable",typeof(Feast)).AddComponent<Piece>();
        Feast.m_resources=new[]{Requirement(soup,5),Requirement(meat,10),Requirement(platter,2),Requirement(wood,8)};
    }
    private static ItemDrop Item(string name,bool food)
    {
        var item=new GameObject(name).AddComponent<ItemDrop>();var shared=item.m_itemData.m_shared;
        if(food){shared.m_food=20;shared.m_foodBurnTime=1200;}
        shared.m_maxStackSize=food?10:50;return item;
    }
    private static Recipe Recipe(ItemDrop item,params (ItemDrop item,int amount)[] costs)=>new(){m_item=item,m_resources=costs.Select(c=>Requirement(c.item,c.amount)).ToArray()};
    private static Piece.Requirement Requirement(ItemDrop item,int amount)=>new(){m_resItem=item,m_amount=amount};
    private T InScene<T>()where T:Component{var go=new GameObject(typeof(T).Name);scene.Add(go);return go.AddComponent<T>();}
    /// <summary>Loads the start scene and the plug-in, as BepInEx does, and the start screen's ObjectDB; the caller raises ItemManager.RegisterItemsFejd.</summary>
    public void StartScreen(){SceneManager.LoadScene("start");InScene<FejdStartup>();Plugin=new("BepInEx_Manager",typeof(Plugin));InScene<ObjectDB>().CopyOtherDB(Prefabs);}
    /// <summary>A dedicated server (-batchmode) has no local player.</summary>
    public void EnterWorld()
    {
        foreach(var go in scene)Object.Destroy(go);
        scene.Clear();SceneManager.LoadScene("main");InScene<ZNetScene>();InScene<ZNet>();InScene<Game>();
        if(!GUIManager.IsHeadless())InScene<Player>();
        InScene<ObjectDB>().CopyOtherDB(Prefabs);ItemManager.RegisterItems();Frames(3);
    }
    public void Frame(KeyCode key=KeyCode.None){Time.unscaledTime+=1;Input.down=key;Plugin!.SendMessage("Update");Input.down=KeyCode.None;}
    public void Frames(int count){for(int i=0;i<count;i++)Frame();}
    /// <summary>Quitting destroys the plug-in's GameObject.</summary>
    public void Quit()=>Object.Destroy(Plugin!);
    public void Dispose(){foreach(var go in Resources.FindObjectsOfTypeAll<GameObject>())Object.Destroy(go);}
}
