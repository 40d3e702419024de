/*
 * Unit tests for MealRules covering how override text is parsed and rejected, Yield under each
 * Preset within the stack size, Classify's order of checks, and Cost with overrides, zeros and
 * caps.
 */
using Xunit;
namespace VikingMeals.Tests;
public sealed class MealRulesTests
{
    [Fact]
    public void OverrideTextIsReadCaseInsensitivelyAndSkipsBlankSegments()
    {
        // The blank segment and the trailing semicolon add nothing, and keys match in any case, so
        // two entries remain.
        var rules=new MealRules("CarrotSoup=6; ;CarrotSoup:Carrot=2;");
        Assert.Equal(2,rules.Overrides.Count);Assert.Equal(6,rules.Overrides["carrotsoup"]);Assert.Equal(2,rules.Overrides["CARROTSOUP:carrot"]);
    }
    /// <summary>
    /// Refused: null, a second '=', an empty name or an empty part around ':', a non-number, an
    /// amount outside 1..100, a '-' in the name, and a key repeated in another case.
    /// </summary>
    [Theory]
    [InlineData(null)][InlineData("Soup=1=2")][InlineData("=3")][InlineData("Soup=x")][InlineData("Soup=0")][InlineData("Soup=101")]
    [InlineData("Soup-1=3")][InlineData("Soup::Carrot=3")][InlineData(":Carrot=3")][InlineData("Soup:=3")][InlineData("Soup=2;soup=3")]
    public void InvalidOverrideTextIsRejected(string? text)=>Assert.Throws<System.ArgumentException>(()=>new MealRules(text!));
    [Fact]
    public void OverlongOverrideTextIsRejected()=>Assert.Throws<System.ArgumentException>(()=>new MealRules(new string(';',16001)));
    /// <summary>
    /// 0 still yields 1, Generous lifts 5 only to the stack of 10, and 12 above a stack of 10 stays
    /// 12.
    /// </summary>
    [Theory]
    [InlineData("Sausages",3,50,Preset.Light,5)]
    [InlineData("MushroomStew",1,10,Preset.Balanced,3)]
    [InlineData("FishBroth",1,10,Preset.Generous,4)]
    [InlineData("Sausages",0,10,Preset.Generous,1)]
    [InlineData("Sausages",5,10,Preset.Generous,10)]
    [InlineData("Sausages",12,10,Preset.Generous,12)]
    public void YieldScalesLiquidsMoreAndIsClampedToTheStack(string item,int original,int maxStack,Preset preset,int expected)=>Assert.Equal(expected,new MealRules("").Yield(item,original,maxStack,preset));
    [Fact]
    public void AYieldOverrideIsAbsoluteButClamped()
    {
        var rules=new MealRules("CarrotSoup=60;Sausages=2");
        // 60 is lowered to the stack of 10; 2 replaces an original of 4 whatever the preset, and
        // the key matches in lower case.
        Assert.Equal(10,rules.Yield("CarrotSoup",1,10,Preset.Light));Assert.Equal(2,rules.Yield("sausages",4,10,Preset.Generous));
    }
    [Theory]
    [InlineData("SpiceMeat",false,IngredientKind.Protein)]
    [InlineData("Honey",true,IngredientKind.Seasoning)]
    [InlineData("SpicePouch",false,IngredientKind.Seasoning)]
    [InlineData("HoneyGlaze",true,IngredientKind.PreparedMeal)]
    [InlineData("Barley",false,IngredientKind.Staple)]
    public void ClassifyTestsProteinThenSeasoningThenPreparedMeal(string ingredient,bool prepared,IngredientKind expected)=>Assert.Equal(expected,MealRules.Classify(ingredient,prepared));
    [Fact]
    public void CostTakesTheIngredientOverrideThenKeepsZeroThenCaps()
    {
        var rules=new MealRules("Soup:Carrot=7");
        Assert.Equal(7,rules.Cost("soup","carrot",0,Preset.Balanced,IngredientKind.Staple));
        // An original of 0 stays 0 even under Generous when no override names the ingredient.
        Assert.Equal(0,rules.Cost("Soup","Barley",0,Preset.Generous,IngredientKind.Staple));
        Assert.Equal(3,rules.Cost("Soup","RawMeat",5,Preset.Balanced,IngredientKind.Protein));
        Assert.Equal(2,rules.Cost("Soup","RawMeat",2,Preset.Balanced,IngredientKind.Protein));
        Assert.Equal(1,rules.Cost("Soup","Bread",4,Preset.Generous,IngredientKind.PreparedMeal));
        Assert.Equal(3,rules.Cost("Soup","Honey",4,Preset.Light,IngredientKind.Seasoning));
        Assert.Equal(6,rules.Cost("Soup","Barley",10,Preset.Light,IngredientKind.Staple));
    }
}
