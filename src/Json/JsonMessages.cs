/*
 * Turns incoming competition-data JSON messages into readable text, written through the Output
 * callback one line at a time. Parse picks one message kind by the first top-level key it
 * recognises and passes the matching value to a section parser. The section parsers read fields
 * through JsonParser and lay them out in fixed-width columns. ParticipantParse is shared by the
 * skater list, pair, mass-start and team layouts. Any exception raised while reading or formatting
 * ends the message and is reported once through the optional Error callback, so text already
 * written stays. MsgOptionsBuild works the other way and builds a compact options message.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LanroZo.Json {

    class JsonMessages {
        /// <summary>
        /// Receives every piece of text and is called without a null check, so it must be set
        /// before Parse runs. OutputLine adds "\n", but the ID labels are written through it
        /// without one.
        /// </summary>
        public Action<string> Output { get; set; }
        /// <summary>
        /// Optional: when it is null, parse failures and unknown race types pass without any
        /// report.
        /// </summary>
        public Action<string> Error { get; set; }
        /// <summary>
        /// Printed before each race in a races list.
        /// </summary>
        string separator = "-------------------";

        const string key_ageclass   = "ageclass";
        const string key_competition= "competition";
        const string key_country    = "country";
        const string key_crossing   = "crossing";
        const string key_date       = "date";
        const string key_distance   = "distance";
        const string key_end        = "end";
        const string key_familyname = "familyname";
        const string key_finishing  = "finishing";
        const string key_gender     = "gender";
        const string key_givenname  = "givenname";
        const string key_helmet     = "helmet";
        const string key_id         = "id";
        const string key_info       = "info";
        const string key_inner      = "inner";
        const string key_location   = "location";
        const string key_male       = "male";
        const string key_msgoptions = "msgoptions";
        const string key_name       = "name";
        const string key_new        = "new";
        const string key_number     = "number";
        const string key_old        = "old";
        const string key_outer      = "outer";
        const string key_quad       = "quad";
        const string key_racedel    = "racedel";
        const string key_races      = "races";
        const string key_skater     = "skater";
        const string key_skaterdel  = "skaterdel";
        const string key_skaternum  = "skaternum";
        const string key_skaters    = "skaters";
        const string key_start      = "start";
        const string key_startlist  = "startlist";
        const string key_suffix     = "suffix";
        const string key_track      = "track";
        const string key_type       = "type";
        const string key_venue      = "venue";

        const string val_pairs = "pairs";
        const string val_massstart = "massstart";
        const string val_teampursuit = "teampursuit";
        const string val_teamsprint = "teamsprint";

        public JsonMessages(Action<string> output, Action<string> error = null) {
            Output = output;
            Error = error;
        }

        void OutputLine(string line) {
            Output(line + "\n");
        }

        void OutputHeader(string header) {
            OutputLine("========== " + header + " ==========");
        }

        void OutputSubheader(string header) {
            OutputLine("---------- " + header + " ----------");
        }

        /// <summary>
        /// Only one branch runs, tested in the order below, so a message holding both competition
        /// and races is shown only as a competition. A message with none of these keys writes
        /// nothing. Each header is written before its body is parsed, so a failing body still
        /// leaves the header in the output.
        /// </summary>
        public void Parse(JObject msg) {
            try {
                if (msg.ContainsKey(key_competition)) {
                    OutputHeader("Competition");
                    CompetitionParse(JsonParser.GetObject(msg, key_competition));
                } else if (msg.ContainsKey(key_info)) {
                    OutputHeader("Info");
                    InfoParse(JsonParser.GetObject(msg, key_info));
                } else if (msg.ContainsKey(key_races)) {
                    OutputHeader("Races");
                    RacesParse(JsonParser.GetArray(msg, key_races));
                } else if (msg.ContainsKey(key_racedel)) {
                    OutputHeader("Race Delete");
                    RaceDelParse(JsonParser.GetArray(msg, key_racedel));
                } else if (msg.ContainsKey(key_skaters)) {
                    OutputHeader("Skaters");
                    ParticipantsParse(JsonParser.GetArray(msg, key_skaters));
                } else if (msg.ContainsKey(key_skaternum)) {
                    OutputHeader("Renumber Skaters");
                    RenumberParse(JsonParser.GetArray(msg, key_skaternum));
                } else if (msg.ContainsKey(key_skaterdel)) {
                    OutputHeader("Skater Delete");
                    SkaterDelParse(JsonParser.GetArray(msg, key_skaterdel));
                }
            } catch (Exception e) {
                if (Error != null)
                    Error("JSON error: " + e.Message);
            }
        }

        void CompetitionParse(JObject competition) {
            OutputSubheader("Info");
            // Info is required here, while skaters and races below are optional; their subheaders
            // appear only when those arrays are present.
            var info = JsonParser.GetObject(competition, key_info, "competition.info");
            InfoParse(info);

            var skaters = JsonParser.GetArray(competition, key_skaters, null, false);
            if (skaters != null){
                OutputSubheader("Skaters");
                ParticipantsParse(skaters);
            }
            var races = JsonParser.GetArray(competition, key_races, null, false);
            if (races != null) {
                OutputSubheader("Races");
                RacesParse(races);
            }
        }

        void InfoParse(JObject info) {
            string name       = JsonParser.GetString(info, key_name, "info.name");
            // These dates are required, so GetDate throws before it can return null, and .Value
            // never sees an empty result.
            DateTime firstDay = JsonParser.GetDate(info,  key_start, "info.startdate").Value;
            DateTime lastDay  = JsonParser.GetDate(info,  key_end, "info.enddate").Value;
            JObject  track    = JsonParser.GetObject(info, key_track, "info.track");
            string   location = JsonParser.GetString(track, key_location, "track.location");
            // Venue falls back to an empty string, which is then skipped instead of printing a
            // blank line.
            string   venue    = JsonParser.GetString(track, key_venue, null, "");

            OutputLine(name);
            OutputLine(DateFormatter.Dates(firstDay, lastDay, false));
            OutputLine(location);
            if (!string.IsNullOrWhiteSpace(venue))
                OutputLine(venue);
        }

        void ParticipantsParse(JArray skaters) {
            OutputLine("Count = " + skaters.Count);
            foreach (JToken p in skaters)
                OutputLine(ParticipantParse(p));
        }

        /// <summary>
        /// Builds one fixed-width row: number padded to 5, name exactly 60 characters, country,
        /// then a gender letter plus age class padded to 3. Example: number 7, familyname "ab",
        /// givenname "Cd", suffix "x", male false and ageclass "B" give "7     " + "AB Cd (x)"
        /// padded to 60, then the country and "LB ".
        /// </summary>
        string ParticipantParse(JToken participant) {
            string number  = JsonParser.GetUInt(participant, key_number, "skater.number").ToString().PadRight(5);
            // Trim stops a lone given name or family name from carrying a stray space; if both are
            // missing, the name is empty.
            string name    = (JsonParser.GetString(participant, key_familyname, null, "").ToUpper() 
                            + " " + JsonParser.GetString(participant, key_givenname, null, "")).Trim();
            string suffix  = JsonParser.GetString(participant, key_suffix, null, "");
            if (!string.IsNullOrWhiteSpace(suffix))
                name += " (" + suffix + ")";
            // PadRight followed by Substring forces exactly 60 characters: short names are padded
            // and long ones are cut.
            name = name.PadRight(60).Substring(0, 60);
            string country = JsonParser.GetString(participant, key_country, "skater.country");
            string ageclass= JsonParser.GetString(participant, key_ageclass, null, "");
            // PadRight only pads, so an age class of two or more characters makes this column
            // wider than 3.
            ageclass = ((JsonParser.GetBool(participant, key_male, "skater.male") ? "M" : "L") + ageclass).PadRight(3);
            return number + " " + name + " " + country + " " + ageclass;
        }

        void RacesParse(JArray races) {
            OutputLine("Count = " + races.Count);
            foreach (JToken r in races)
                RaceParse(r);
        }

        /// <summary>
        /// Every field is read before anything is written. A race missing any required field
        /// therefore throws before its separator appears, and the exception stops the rest of the
        /// list.
        /// </summary>
        void RaceParse(JToken race) {
            string type    = JsonParser.GetString(race, key_type, "race.type");
            int    id      = JsonParser.GetInt(race, key_id, "race.id");
            int    dist    = JsonParser.GetInt(race, key_distance, "race.distance");
            string gender  = JsonParser.GetString(race, key_gender, "race.gender");
            DateTime date  = JsonParser.GetDate(race, key_date, "race.date").Value;
            string name    = JsonParser.GetString(race, key_name, "race.name");
            JArray startlist = JsonParser.GetArray(race, key_startlist, "race.startlist");

            OutputLine(separator);
            OutputLine(id + ": " + name + " - " + DateFormatter.Date(date, false));
            // The type comparison is exact and case-sensitive. An unknown type still prints the
            // race heading, but no start list.
            if (type.Equals(val_pairs))
                PairsParse(startlist);
            else if (type.Equals(val_massstart))
                MassStartParse(startlist);
            else if (type.Equals(val_teampursuit) || type.Equals(val_teamsprint))
                TeamPairsParse(startlist);
            else if (Error != null)
                Error("Unknown race.type " + type);
        }

        void RaceDelParse(JArray raceIds) {
            OutputLine("Count = " + raceIds.Count);
            // Written without a newline so the joined IDs follow on the same line; IDs 3 and 7
            // give "Race IDs: 3, 7".
            Output("Race IDs: ");
            string ids = "";
            // A separator is added only once ids already holds text, so the first ID has no
            // leading comma.
            foreach (JToken raceId in raceIds)
                ids += (!string.IsNullOrEmpty(ids) ? ", " : "") + raceId;
            OutputLine(ids);
        }

        void PairsParse(JArray pairs) {
            OutputLine(pairs.Count + " Pairs");
            foreach (var p in pairs)
                PairParse(p);
        }

        void PairParse(JToken pair) {
            string number = JsonParser.GetInt(pair, key_number, "pair.number").ToString().PadRight(3);
            // Quad is optional and defaults to 0, which selects the inner/outer labels.
            int quad = JsonParser.GetInt(pair, key_quad, null, 0);
            JObject inner = JsonParser.GetObject(pair, key_inner, null, false);
            JObject outer = JsonParser.GetObject(pair, key_outer, null, false);
            // A missing inner or outer skater leaves that lane line with just its label.
            string name1 = inner != null ? ParticipantParse(inner) : "";
            string name2 = outer != null ? ParticipantParse(outer) : "";
            string quad1, quad2;
            switch (quad) {
                case 1:
                    quad1 = "W"; quad2 = "R";
                    break;
                case 2:
                    quad1 = "Y"; quad2 = "B";
                    break;
                default:
                    quad1 = "I"; quad2 = "O";
                    break;
            }

            OutputLine(number + " " + quad1 + " " + name1);
            OutputLine("    " + quad2 + " " + name2);
            // A quad 1 pair gets no blank line, so it runs straight into the next pair.
            if (quad != 1) OutputLine("");
        }

        void MassStartParse(JArray startlist) {
            OutputLine(startlist.Count + " Skaters");
            foreach (JToken entry in startlist) {
                // No errInfo is passed here, so a missing value is reported by its key, as in
                // "number not present".
                string number = JsonParser.GetInt(entry, key_number).ToString().PadRight(3);
                string helmet = JsonParser.GetInt(entry, key_helmet).ToString().PadRight(3);
                // The skater is optional; without one the row shows only the number and helmet
                // columns.
                JObject skater = JsonParser.GetObject(entry, key_skater, null, false);
                string skaterStr = skater != null ? ParticipantParse(skater) : "";
                OutputLine(number + " " + helmet + " " + skaterStr);
            }
        }

        void TeamPairsParse(JArray pairs) {
            OutputLine(pairs.Count + " Pairs");
            foreach (var p in pairs)
                TeamPairParse(p);
        }

        void TeamPairParse(JToken pair) {
            string number = JsonParser.GetInt(pair, key_number, "pair.number").ToString().PadRight(3);
            JObject finish = JsonParser.GetObject(pair, key_finishing, null, false);
            JObject cross  = JsonParser.GetObject(pair, key_crossing, null, false);
            string name1 = finish != null ? TeamParse(finish) : "";
            string name2 = cross  != null ? TeamParse(cross) : "";
            // Team pairs always use F for the finishing team and C for the crossing team, with a
            // blank line after each pair.
            string quad1 = "F", quad2 = "C";

            OutputLine(number + " " + quad1 + " " + name1);
            OutputLine("    " + quad2 + " " + name2);
            OutputLine("");
        }

        /// <summary>
        /// Returns a multi-line string: the team row, then each skater on its own line. The
        /// 12-space indent equals the pair prefix (3-character number, space, letter, space) plus
        /// the 5-character team number and its space, so skater rows line up under the team name.
        /// </summary>
        string TeamParse(JObject team) {
            string number = JsonParser.GetInt(team, key_number, "team.number").ToString().PadRight(5);
            // The "" fallback is used whenever the name is absent, so a missing team name never
            // raises an error.
            string name   = JsonParser.GetString(team, key_name, "team.name", "");
            string res = number + " " + name;
            JArray skaters = JsonParser.GetArray(team, key_skaters, null, false);
            if (skaters != null) {
                foreach (JToken p in skaters)
                    res += "\n            " + ParticipantParse(p);
            }
            return res;
        }

        void RenumberParse(JArray changes) {
            OutputLine("Count = " + changes.Count);
            foreach (JToken change in changes) {
                // Both the old and new numbers are required; a missing one ends the whole list,
                // and the error names the key.
                uint old = JsonParser.GetUInt(change, key_old);
                uint cur = JsonParser.GetUInt(change, key_new);
                OutputLine(old + " => " + cur);
            }
        }

        void SkaterDelParse(JArray skaterIds) {
            OutputLine("Count = " + skaterIds.Count);
            // Uses the same single-line layout as the race deletions.
            Output("Skater IDs: ");
            string ids = "";
            foreach (JToken skaterId in skaterIds)
                ids += (!string.IsNullOrEmpty(ids) ? ", " : "") + skaterId;
            OutputLine(ids);
        }

        /// <summary>
        /// With the defaults it returns {"msgoptions":{"info":true,"skaters":true,"races":true}},
        /// kept on one line by Formatting.None. Each flag can be turned off separately.
        /// </summary>
        public string MsgOptionsBuild(bool info = true, bool skaters = true, bool races = true) {
            var o = new JObject();
            o.Add(key_msgoptions, new JObject());
            var msgoptions = o[key_msgoptions];
            msgoptions[key_info] = info;
            msgoptions[key_skaters] = skaters;
            msgoptions[key_races] = races;
            return o.ToString(Formatting.None);
        }
    }
}
