/*
 * Computes adjusted food-recipe yields and ingredient amounts from a preset plus optional per-item
 * overrides. The constructor parses and checks a semicolon-separated override string into
 * Overrides. Yield and Cost look up those overrides first, then fall back to preset multipliers
 * and caps. Classify picks which cap Cost applies to an ingredient.
 */
namespace VikingMeals;

public enum Preset { Light, Balanced, Generous }
public enum IngredientKind { Staple, Protein, PreparedMeal, Seasoning }
public sealed class MealRules
{
    /// <summary>
    /// Keys compare case-insensitively, so CarrotSoup and carrotsoup are the same key and the
    /// second one is rejected as a duplicate.
    /// </summary>
    public readonly System.Collections.Generic.Dictionary<string,int> Overrides = new(System.StringComparer.OrdinalIgnoreCase);
    public MealRules(string text)
    {
        if(text is null || text.Length>16000) throw new System.ArgumentException("Overrides exceed 16000 characters.");
        // Empty segments are skipped, such as those from a trailing semicolon, so an empty string
        // gives no overrides at all.
        foreach(string part in text.Split(';'))
        {
            if(string.IsNullOrWhiteSpace(part))continue;
            // The segment must split into exactly one name and one value, so "A=1=2" fails.
            string[] pair=part.Trim().Split('=');
            // Integer style allows surrounding spaces and a sign, but the range check still
            // rejects 0, negative numbers and anything above 100.
            if(pair.Length!=2||string.IsNullOrWhiteSpace(pair[0])||!int.TryParse(pair[1],System.Globalization.NumberStyles.Integer,System.Globalization.CultureInfo.InvariantCulture,out int amount)||amount<1||amount>100)
                throw new System.ArgumentException("Use ItemPrefab=1..100 or ItemPrefab:IngredientPrefab=1..100, separated by semicolons.");
            string key=pair[0].Trim();
            foreach(char ch in key) if(!(char.IsLetterOrDigit(ch)||ch=='_'||ch==':'))throw new System.ArgumentException("Invalid prefab key: "+key);
            // At most one colon: "Soup" sets a yield and "Soup:Carrot" sets an ingredient amount,
            // while ":Carrot" or "Soup:" is rejected.
            if(key.Split(':').Length>2||key.StartsWith(":")||key.EndsWith(":"))throw new System.ArgumentException("Invalid ingredient override: "+key);
            if(Overrides.ContainsKey(key))throw new System.ArgumentException("Duplicate override: "+key);
            Overrides.Add(key,amount);
        }
    }
    public int Yield(string item,int original,int maxStack,Preset preset)
    {
        string id=item.ToLowerInvariant();
        bool liquid=id.Contains("soup")||id.Contains("stew")||id.Contains("broth")||id.Contains("porridge");
        // Light multiplies by 1.5 (2 for soups and similar), Balanced by 2 (3) and Generous by 3
        // (4). Liquids are detected by substrings of the lowercased name.
        double factor=preset==Preset.Light?(liquid?2:1.5):preset==Preset.Balanced?(liquid?3:2):(liquid?4:3);
        int target=Overrides.TryGetValue(item,out int configured)?configured:(int)System.Math.Ceiling(original*factor);
        // Clamped to at least 1 and at most the larger of the original and the stack size. For
        // example, original 1 with stack 10 on Balanced gives ceil(2)=2, and an override of 50
        // with the same stack gives 10.
        return System.Math.Max(1,System.Math.Min(System.Math.Max(original,maxStack),target));
    }
    public static IngredientKind Classify(string ingredient,bool preparedMeal)
    {
        string id=ingredient.ToLowerInvariant();
        // Protein is tested first, so a name that matches both lists counts as Protein.
        if(id.Contains("meat")||id.Contains("fish")||id.Contains("necktail")||id.Contains("entrails")||id.Contains("bloodbag")||id.Contains("blubber")||id.Contains("egg"))return IngredientKind.Protein;
        if(id=="thistle"||id=="dandelion"||id=="honey"||id.StartsWith("spice",System.StringComparison.Ordinal))return IngredientKind.Seasoning;
        return preparedMeal?IngredientKind.PreparedMeal:IngredientKind.Staple;
    }
    /// <summary>
    /// Returns a strictly designed ingredient quantity. Individual overrides are highest priority;
    /// otherwise only a higher known game cost is capped, preserving any item that is already lower.
    /// </summary>
    public int Cost(string item,string ingredient,int original,Preset preset,IngredientKind kind)
    {
        // An ingredient override keyed "item:ingredient" is returned before the original amount is
        // inspected.
        if(Overrides.TryGetValue(item+":"+ingredient,out int configured))return configured;
        if(original <= 0)return original; // never accidentally add an ingredient to a recipe
        int cap=kind switch
        {
            IngredientKind.Protein=>preset==Preset.Generous?2:preset==Preset.Balanced?3:4,
            IngredientKind.PreparedMeal=>preset==Preset.Generous?1:preset==Preset.Balanced?2:3,
            IngredientKind.Seasoning=>preset==Preset.Generous?1:preset==Preset.Balanced?2:3,
            _=>preset==Preset.Generous?3:preset==Preset.Balanced?4:6,
        };
        // Only ever lowers the amount: with Balanced, a protein cost of 5 becomes 3, while 2 stays
        // 2.
        return System.Math.Min(original,cap);
    }
}
