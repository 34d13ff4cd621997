/*
 * These tests compare three enum description helpers on the same two enums: the plain EnumHelper,
 * the HelperTelvarel EnumHelper and CommonHelper. The helpers differ in how they treat a missing
 * or empty Description and an undefined value. Color has one member with a description, one
 * without, and one with an empty description. Perm is a Flags enum used for combined values.
 */
using System.ComponentModel;
using Oblalix.Web.Foundation.HelperTelvarel;
using PlainEnumHelper = Oblalix.Web.Foundation.EnumHelper;
using TelvarelEnumHelper = Oblalix.Web.Foundation.HelperTelvarel.EnumHelper;

namespace Oblalix.Web.Foundation.Tests;

public class EnumHelperTests
{
    private enum Color
    {
        [Description("红")] Red = 1,
        Green = 2,
        [Description("")] Blue = 3,
    }

    [Flags]
    private enum Perm
    {
        [Description("读")] Read = 1,
        Write = 2,
    }

    [Fact]
    public void Enum_descriptions_and_dictionaries()
    {
        Assert.Equal("红", PlainEnumHelper.GetDescription(Color.Red));
        Assert.Equal("Green", PlainEnumHelper.GetDescription(Color.Green));
        // A combined flag value matches no single field, so its name text comes back instead of 读.
        Assert.Equal("Read, Write", PlainEnumHelper.GetDescription(Perm.Read | Perm.Write));
        Assert.Equal("红", PlainEnumHelper.GetDescription(typeof(Color), "Red"));
        Assert.Equal(new Dictionary<string, string> { ["Red"] = "红", ["Green"] = "Green", ["Blue"] = "" }, PlainEnumHelper.ToDictionary<Color>());
        Assert.Equal(new Dictionary<int, string> { [1] = "红", [2] = "Green", [3] = "" }, PlainEnumHelper.ToIntDictionary<Color>());
        // Keys here are descriptions, so Blue's empty description becomes the key "".
        Assert.Equal(new Dictionary<string, Color> { ["红"] = Color.Red, ["Green"] = Color.Green, [""] = Color.Blue }, PlainEnumHelper.ToElegantDictionary<Color>());

        Assert.Equal("红", TelvarelEnumHelper.GetDescription(Color.Red));
        Assert.Equal("Green", TelvarelEnumHelper.GetDescription<Color>(2));
        Assert.Null(TelvarelEnumHelper.GetDescription<Color>((int?)null));
        Assert.Null(TelvarelEnumHelper.GetDescription<Color>(99));
        // This helper falls back to the name when a description is empty. With false it makes no
        // fallback, and members without a non-empty description give null.
        Assert.Equal(new Dictionary<int, string> { [1] = "红", [2] = "Green", [3] = "Blue" }, TelvarelEnumHelper.GetDescriptionDictionary<Color>());
        Assert.Equal(new Dictionary<int, string> { [1] = "红", [2] = null, [3] = null }, TelvarelEnumHelper.GetDescriptionDictionary<Color>(false));
        Assert.Null(TelvarelEnumHelper.GetDescription(Color.Green, fallbackToName: false));

        Assert.Equal("红", CommonHelper.GetEnumDescriptionName<Color>(1));
        Assert.Equal("Green", CommonHelper.GetEnumDescriptionName<Color>(2));
        // CommonHelper keeps Blue's empty description here, yet its GetDescDict below falls back
        // to the name.
        Assert.Equal("", CommonHelper.GetEnumDescriptionName<Color>(3));
        Assert.Null(CommonHelper.GetEnumDescriptionName<Color>(99));
        Assert.Equal(["Red", "Green", "Blue"], CommonHelper.GetNamesArr<Color>());
        Assert.Equal(new Dictionary<int, string> { [1] = "红", [2] = "Green", [3] = "Blue" }, CommonHelper.GetDescDict<Color>());
    }

    [Fact]
    public void Enum_description_of_unknown_names_and_undefined_values()
    {
        Assert.Throws<ArgumentException>(() => PlainEnumHelper.GetDescription(typeof(Color), "Purple"));
        // A numeric string is taken as a value, and since no member has the value 99, the text
        // "99" comes back.
        Assert.Equal("99", PlainEnumHelper.GetDescription(typeof(Color), "99"));
        Assert.Throws<ArgumentNullException>(() => PlainEnumHelper.GetDescription(null));
        // The combined flag value 3 is not a single member, so CommonHelper gives null.
        Assert.Null(CommonHelper.GetEnumDescriptionName<Perm>(3));
    }
}
