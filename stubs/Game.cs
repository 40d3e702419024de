// Stand-in for the game's own classes that the plug-in calls: its recipe database, items, pieces,
// cooking stations and the objects whose presence tells the start screen from a world. Each instance is set in Awake;
// the host sets Chat.m_typing while a chat message is typed and Console.m_visible while the console is open.
using UnityEngine;
public class ObjectDB:MonoBehaviour
{
    public static ObjectDB instance;
    public System.Collections.Generic.List<Recipe> m_recipes=new();
    private void Awake()=>instance=this;
    public void CopyOtherDB(ObjectDB other)=>m_recipes=new(other.m_recipes);
}
public class Recipe:ScriptableObject{public ItemDrop m_item;public int m_amount=1;public bool m_enabled=true,m_requireOnlyOneIngredient;public Piece.Requirement[] m_resources=new Piece.Requirement[0];}
public class ItemDrop:MonoBehaviour
{
    public ItemData m_itemData=new();
    public class ItemData{public SharedData m_shared=new();public class SharedData{public float m_food,m_foodBurnTime;public int m_maxStackSize=1;}}
}
public class Piece:MonoBehaviour{public Requirement[] m_resources=new Requirement[0];public class Requirement{public ItemDrop m_resItem;public int m_amount=1;}}
public class Feast:MonoBehaviour{}
public class CookingStation:MonoBehaviour{public System.Collections.Generic.List<ItemConversion> m_conversion=new();public class ItemConversion{public ItemDrop m_from,m_to;}}
public class Player:MonoBehaviour{public static Player m_localPlayer;private void Awake()=>m_localPlayer=this;}
public class FejdStartup:MonoBehaviour{public static FejdStartup instance;private void Awake()=>instance=this;}
public class ZNet:MonoBehaviour{public static ZNet instance;private void Awake()=>instance=this;}
public class ZNetScene:MonoBehaviour{public static ZNetScene instance;private void Awake()=>instance=this;}
public class Game:MonoBehaviour{public static Game instance;private void Awake()=>instance=this;}
public class Chat:MonoBehaviour{public static Chat instance;public bool m_typing;private void Awake()=>instance=this;public bool HasFocus()=>m_typing;}
public class Console:MonoBehaviour{public static bool m_visible;public static bool IsVisible()=>m_visible;}
public static class Version{public static string GetVersionString(bool extended)=>"stand-in";}
