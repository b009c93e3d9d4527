/*
 * Drives JsonMessages with hand-built JSON and compares the text it collects against exact
 * expected layouts. Parse sends output into comp and error lines into events, so each test checks
 * both what is printed and that events is empty or holds exactly the expected error line. The
 * cases cover a full competition, each race layout, the single-section messages, name truncation
 * and malformed input. They also cover date ranges from DateFormatter and the msgoptions request
 * line.
 */
using System;
using Newtonsoft.Json.Linq;
using LanroZo.Json;
using Xunit;

namespace LanroZo.Tests
{
    public class JsonMessagesTests
    {
        /// <summary>
        /// Output and error text build up across Parse calls. xUnit creates a new instance for each
        /// test, so every test starts from empty strings.
        /// </summary>
        string comp = "";
        string events = "";

        // Wired as AppController wires it: Output appends to the competition view, Error lines to
        // the event log.
        void Parse(string msg)
        {
            new JsonMessages(s => comp += s, s => events += s + "\n").Parse(JObject.Parse(msg));
        }

        /// <summary>
        /// Builds the expected skater column: the number padded to 5, the name to 60, the country,
        /// then the sex letter plus age class padded to 3. Anna gives "LSA" (not male, so L, then
        /// SA), and Ole, with no ageclass, gives "M".
        /// </summary>
        static string Skater(string number, string name, string country, string sexAgeclass)
        {
            return $"{number,-5} {name,-60} {country} {sexAgeclass,-3}";
        }

        /// <summary>
        /// Skater objects reused inside the skater lists and startlists below.
        /// </summary>
        const string Anna = "{\"number\":12,\"familyname\":\"Berg\",\"givenname\":\"Anna\",\"country\":\"NED\",\"male\":false,\"ageclass\":\"SA\"}";
        const string Ole = "{\"number\":40,\"familyname\":\"Dahl\",\"givenname\":\"Ole\",\"country\":\"NOR\",\"male\":true}";

        [Fact]
        public void CompetitionIsPrintedAsText()
        {
            Parse("{\"competition\":{\"info\":{\"name\":\"Winter Cup\",\"start\":\"2018-01-05\",\"end\":\"2018-01-07\","
                + "\"track\":{\"location\":\"Lakeside\",\"venue\":\"Ice Hall\"}},\"skaters\":[" + Anna + "],"
                + "\"races\":[{\"type\":\"pairs\",\"id\":1,\"distance\":500,\"gender\":\"female\",\"date\":\"2018-01-05\","
                + "\"name\":\"500m Ladies\",\"startlist\":[{\"number\":1,\"inner\":" + Anna + ",\"outer\":" + Ole + "}]}]}}");

            Assert.Equal(string.Join("\n",
                "========== Competition ==========",
                "---------- Info ----------",
                "Winter Cup",
                "5 - 7 January 2018",
                "Lakeside",
                "Ice Hall",
                "---------- Skaters ----------",
                "Count = 1",
                Skater("12", "BERG Anna", "NED", "LSA"),
                "---------- Races ----------",
                "Count = 1",
                "-------------------",
                "1: 500m Ladies - 5 January 2018",
                "1 Pairs",
                "1   I " + Skater("12", "BERG Anna", "NED", "LSA"),
                "    O " + Skater("40", "DAHL Ole", "NOR", "M"),
                "", ""), comp);
            Assert.Equal("", events);
        }

        [Fact]
        public void EachRaceTypeHasItsLayoutAndAnUnknownOneIsReported()
        {
            // Pairs with quad 1 and quad 2 label their lanes W/R and Y/B, and an empty lane prints
            // just its letter. Mass start puts the helmet number in its own column. Team sprint
            // prints the team number and name, with its skaters indented below.
            Parse("{\"races\":["
                + "{\"type\":\"pairs\",\"id\":1,\"distance\":500,\"gender\":\"f\",\"date\":\"2018-01-05\",\"name\":\"P\",\"startlist\":["
                + "{\"number\":1,\"quad\":1,\"inner\":" + Anna + "},{\"number\":2,\"quad\":2,\"outer\":" + Ole + "}]},"
                + "{\"type\":\"massstart\",\"id\":2,\"distance\":6400,\"gender\":\"m\",\"date\":\"2018-01-06\",\"name\":\"M\",\"startlist\":["
                + "{\"number\":1,\"helmet\":5,\"skater\":" + Ole + "}]},"
                + "{\"type\":\"teamsprint\",\"id\":3,\"distance\":1500,\"gender\":\"f\",\"date\":\"2018-01-07\",\"name\":\"T\",\"startlist\":["
                + "{\"number\":1,\"finishing\":{\"number\":4,\"name\":\"Team A\",\"skaters\":[" + Anna + "]}}]},"
                + "{\"type\":\"relay\",\"id\":4,\"distance\":1000,\"gender\":\"m\",\"date\":\"2018-01-07\",\"name\":\"R\",\"startlist\":[]}]}");

            Assert.Equal(string.Join("\n",
                "========== Races ==========",
                "Count = 4",
                "-------------------",
                "1: P - 5 January 2018",
                "2 Pairs",
                "1   W " + Skater("12", "BERG Anna", "NED", "LSA"),
                "    R ",
                "2   Y ",
                "    B " + Skater("40", "DAHL Ole", "NOR", "M"),
                "",
                "-------------------",
                "2: M - 6 January 2018",
                "1 Skaters",
                "1   5   " + Skater("40", "DAHL Ole", "NOR", "M"),
                "-------------------",
                "3: T - 7 January 2018",
                "1 Pairs",
                "1   F 4     Team A",
                "            " + Skater("12", "BERG Anna", "NED", "LSA"),
                "    C ",
                "",
                "-------------------",
                "4: R - 7 January 2018",
                ""), comp);
            // The relay still gets its header line but no startlist, and its unknown type is
            // reported only in events.
            Assert.Equal("Unknown race.type relay\n", events);
        }

        /// <summary>
        /// The whitespace-only venue is left out, a single-day event prints one date, and an empty
        /// results array prints nothing at all.
        /// </summary>
        [Theory]
        [InlineData("{\"info\":{\"name\":\"Cup\",\"start\":\"2018-01-05\",\"end\":\"2018-01-05\",\"track\":{\"location\":\"Lakeside\",\"venue\":\" \"}}}",
            "========== Info ==========\nCup\n5 January 2018\nLakeside\n")]
        [InlineData("{\"racedel\":[2,3]}", "========== Race Delete ==========\nCount = 2\nRace IDs: 2, 3\n")]
        [InlineData("{\"skaternum\":[{\"old\":12,\"new\":21}]}", "========== Renumber Skaters ==========\nCount = 1\n12 => 21\n")]
        [InlineData("{\"skaterdel\":[21]}", "========== Skater Delete ==========\nCount = 1\nSkater IDs: 21\n")]
        [InlineData("{\"results\":[]}", "")]
        public void OtherMessagesArePrinted(string msg, string expected)
        {
            Parse(msg);
            Assert.Equal(expected, comp);
            Assert.Equal("", events);
        }

        [Fact]
        public void LongNameIsCutAtSixtyCharacters()
        {
            Parse("{\"skaters\":[{\"number\":5,\"familyname\":\"" + new string('x', 58) + "\",\"givenname\":\"Jo\",\"suffix\":\"jr\",\"country\":\"NED\",\"male\":true,\"ageclass\":\"A1\"}]}");

            // 58 X's plus " J" make exactly 60 characters. The upper-cased name text is cut at 60,
            // so only the given name's initial is left and the suffix drops off; male with age
            // class A1 gives "MA1".
            Assert.Equal("========== Skaters ==========\nCount = 1\n5     " + new string('X', 58) + " J NED MA1\n", comp);
        }

        /// <summary>
        /// Each missing or malformed field ends the message with a single "JSON error: " line in
        /// events; a bad start date is reported under the name info.startdate.
        /// </summary>
        [Theory]
        [InlineData("{\"info\":{\"start\":\"2018-01-05\",\"end\":\"2018-01-05\",\"track\":{\"location\":\"L\"}}}", "info.name not present")]
        [InlineData("{\"competition\":{\"info\":[]}}", "competition.info not valid")]
        [InlineData("{\"info\":{\"name\":\"Cup\",\"start\":\"someday\",\"end\":\"2018-01-05\",\"track\":{\"location\":\"L\"}}}", "info.startdate not valid")]
        [InlineData("{\"skaternum\":[{\"old\":12}]}", "new not present")]
        public void BadMessageIsReportedAsJsonError(string msg, string error)
        {
            Parse(msg);
            Assert.Equal("JSON error: " + error + "\n", events);
        }

        /// <summary>
        /// Across months of one year, the year appears once at the end. Across years, each side
        /// carries its own year. A null end gives an empty string.
        /// </summary>
        [Theory]
        [InlineData("2018-01-30", "2018-02-02", "30 January - 2 February 2018")]
        [InlineData("2018-12-30", "2019-01-02", "30 December 2018 - 2 January 2019")]
        [InlineData("2018-01-05", null, "")]
        public void DateRanges(string start, string end, string expected)
        {
            Assert.Equal(expected, DateFormatter.Dates(DateTime.Parse(start), end == null ? (DateTime?)null : DateTime.Parse(end)));
        }

        [Fact]
        public void MsgOptionsLine()
        {
            // The three flags map, in order, to info, skaters and races.
            Assert.Equal("{\"msgoptions\":{\"info\":true,\"skaters\":false,\"races\":true}}",
                new JsonMessages(s => { }).MsgOptionsBuild(true, false, true));
        }
    }
}
