/*
 * Drives the plug-in through a host from the start screen into a world and out again, printing
 * each recipe's yield and ingredient amounts and the feast's costs before registration, after
 * registration and three frames, in the world, and after quitting.
 */
using Jotunn.Managers;using System.Linq;using VikingMeals.Example;
using var host=new Host();
host.StartScreen();
Print("Before the plug-in adjusts it");
ItemManager.RegisterItemsFejd();host.Frames(3);
Print("Adjusted on the start screen");
host.EnterWorld();
Print("Adjusted in the world");
host.Quit();
Print("Restored when the plug-in unloads");

void Print(string title)
{
    System.Console.WriteLine("== "+title);
    foreach(var recipe in host.Prefabs.m_recipes)System.Console.WriteLine("  "+recipe.m_item.name+" x"+recipe.m_amount+": "+Costs(recipe.m_resources));
    System.Console.WriteLine("  "+host.Feast.name+" (feast): "+Costs(host.Feast.m_resources));
}
static string Costs(Piece.Requirement[] resources)=>string.Join(", ",resources.Select(r=>r.m_resItem.name+" "+r.m_amount));
