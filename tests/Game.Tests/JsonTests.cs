/*
 * Checks that SimpleJSON reads a level document whose numbers and booleans arrive both as JSON
 * literals and as strings. It also checks that absent keys give default values, and that assigning
 * through a missing key creates it. The printed text must parse back to the same text. Finally,
 * the binary writer must start with the Class tag.
 */
using System.IO;
using SimpleJSON;
using Xunit;

public class JsonTests
{
	[Fact]
	public void LevelDocument_ReadsWritesAndPrintsBack()
	{
		// Values such as "5", "0.9", "false" and 1 exercise the As* conversions from strings and
		// numbers.
		JSONNode level = JSON.Parse(@"{ ""gridName"": ""level_7"", ""width"": 6, ""height"": ""5"",
			""slots"": [ {""slotType"": ""1"", ""bombCountdown"": 4}, {""slotType"": 2, ""bombCountdown"": ""0""} ],
			""respawners_north"": [true, ""false"", 1],
			""rules_timers_allowedMoves"": 20, ""rules_score_modifiers"": [1.25, ""0.9""], ""rules_objective_sentenceToFind"": null }");

		Assert.IsType<JSONClass>(level);
		Assert.Equal("level_7", (string)level["gridName"]);
		Assert.Equal(6, level["width"].AsInt);
		Assert.Equal(5, level["height"].AsInt);
		JSONArray slots = level["slots"].AsArray;
		Assert.Equal(2, slots.Count);
		Assert.Equal(2, slots[1]["slotType"].AsInt);
		// Parsing a child's printed text again recovers its values.
		Assert.Equal(4, JSON.Parse(slots[0].ToString())["bombCountdown"].AsInt);
		Assert.Equal(new[] { true, false, true }, new[] { level["respawners_north"][0].AsBool, level["respawners_north"][1].AsBool, level["respawners_north"][2].AsBool });
		Assert.Equal(1.25f, level["rules_score_modifiers"][0].AsFloat);
		Assert.Equal(0.9, level["rules_score_modifiers"][1].AsDouble);
		// A JSON null literal reads back through Value as the text null.
		Assert.Equal("null", level["rules_objective_sentenceToFind"].Value);

		// A missing key compares equal to null yet still yields defaults, and assigning through it
		// creates the key.
		Assert.True(level["rules_token_min"] == null);
		Assert.True(level["rules_token_min"].Equals(null));
		Assert.Null((string)level["letters_fixedLetters"]);
		Assert.Equal(0, level["rules_token_min"].AsInt);
		level["rules_token_min"].AsInt = 3;
		level["extra"]["date"] = "x";
		Assert.Equal(3, level["rules_token_min"].AsInt);
		Assert.Equal("x", level["extra"]["date"].Value);

		JSONNode again = JSON.Parse(level.ToString());
		Assert.Equal(level.ToString(), again.ToString());
		Assert.Equal(level.ToString(), JSON.Parse(level.ToString("")).ToString());
		Assert.Equal(3, again["rules_token_min"].AsInt);
		Assert.Equal(2, again["slots"][1]["slotType"].AsInt);

		MemoryStream stream = new MemoryStream();
		level.Serialize(new BinaryWriter(stream));
		byte[] bytes = stream.ToArray();
		Assert.True(bytes.Length > 1);
		Assert.Equal((byte)JSONBinaryTag.Class, bytes[0]);
	}
}
