/*
 * Runs xUnit tests over the game's helpers and components: clock and countdown text,
 * time-zone-dependent dates and message ages, string encryption, vector and id-list conversion,
 * property copying, buff values gated by game mode, the string-keyed event component, dictionary
 * loading, a protobuf packet, a reference collector and async resource loading. Tests that need
 * the running framework open a Game in a using block so it is disposed at the end. They read its
 * Log by noting its length first and checking only the text added after that point. Tests that
 * change process-wide static state (TZ, GameDate.GameId) restore it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using DalviRia;
using GameFramework;
using GameFramework.Resource;
using ProtoBuf;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class HelperTests
    {
        [Fact]
        public void TimeHelperReadsTheClockAndWritesCountdowns()
        {
            // ClientNow is read before UtcNow, so for Unix milliseconds the difference is at most
            // zero and within 100 ms. The seconds check allows -1 in case a second boundary falls
            // between the two reads.
            Assert.InRange(TimeHelper.ClientNow() - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), -100, 0);
            Assert.InRange(TimeHelper.ClientNowSeconds() - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -1, 0);
            // 3725 s is 1 h 2 min 5 s, so all three fields are shown. At 125 s there is no hour,
            // so the hour field is dropped entirely rather than printed as 00.
            Assert.Equal("01:02:05", TimeHelper.SecondToHourMinSec(3725));
            Assert.Equal("02:05", TimeHelper.SecondToHourMinSec(125));
            // Under a minute the minute field is still written, as 00.
            Assert.Equal("00:45", TimeHelper.SecondToHourMinSec(45));
        }

        // 2024-07-01 12:00Z in the zone's wall-clock hours; messages of an hour, 30 hours and 3 days ago
        [Theory]
        [InlineData("Asia/Shanghai", 20)]
        [InlineData("Europe/Berlin", 14)]
        [InlineData("UTC", 12)]
        public void TimeHelperGivesLocalDatesAndGroupsMessagesByAgeInEachZone(string zone, int hour)
        {
            // The saved value may be null, meaning TZ was unset. Passing null back to
            // SetEnvironmentVariable in finally removes the variable again.
            string saved = Environment.GetEnvironmentVariable("TZ");
            SetZone(zone);
            try
            {
                // The long and int overloads must agree. Expected values carry no Kind and compare
                // by ticks against the zone's wall-clock hour from InlineData, e.g. 20 for
                // Asia/Shanghai, which is UTC+8.
                Assert.Equal(new DateTime(2024, 7, 1, hour, 0, 0), TimeHelper.GetDateTime(1719835200L));
                Assert.Equal(new DateTime(2024, 7, 1, hour, 0, 0), TimeHelper.GetDateTime(1719835200));

                // These cases are relative to the real clock, so only the shape of the text is
                // checked, using GetDateTime's own short time as the reference.
                long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                string anHourAgo = TimeHelper.GetDateTime(now - 3600).ToShortTimeString();
                // A message an hour old is shown as its bare short time by both formatters.
                Assert.Equal(anHourAgo, TimeHelper.GetMessageTime(now - 3600));
                Assert.Equal(anHourAgo, TimeHelper.GetChatMessageTime(now - 3600));
                // GetMessageTime gives only the word 昨天. The chat form appends the short time
                // after a single space.
                Assert.Equal("昨天", TimeHelper.GetMessageTime(now - 30 * 3600));
                Assert.Equal("昨天 " + TimeHelper.GetDateTime(now - 30 * 3600).ToShortTimeString(), TimeHelper.GetChatMessageTime(now - 30 * 3600));
                // Three days back the chat form is neither the bare time nor contains 昨天, so it
                // must take some longer form.
                string older = TimeHelper.GetChatMessageTime(now - 3 * 24 * 3600);
                Assert.DoesNotContain("昨天", older);
                Assert.NotEqual(TimeHelper.GetDateTime(now - 3 * 24 * 3600).ToShortTimeString(), older);
                // The DateTime overload of GetMessageTime returns an empty string for a
                // three-day-old message, unlike the chat formatter.
                Assert.Equal("", TimeHelper.GetMessageTime(DateTime.Now.AddDays(-3)));
            }
            finally
            {
                SetZone(saved);
            }
        }

        // the process's zone read again, as at a start in that zone (TimeZone.CurrentTimeZone keeps its own copy)
        private static void SetZone(string zone)
        {
            // With TZ changed, ClearCachedData makes TimeZoneInfo.Local resolve the zone again on
            // its next use.
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
            // Nulling the private static field makes the next TimeZone.CurrentTimeZone read build
            // a fresh instance for the new zone.
            typeof(TimeZone).GetField("currentTimeZone", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
        }

        [Fact]
        public void EncryptionToolRoundTripsWithTheCallersKeyAndAWrongKeyGivesTheLoggedEmptyString()
        {
            using (Game game = new Game())
            {
                // The same key string encrypts and decrypts. The mixed Chinese and ASCII text
                // checks that multi-byte UTF characters survive the round trip.
                string secret = EncryptionTool.EncryptString("关卡 12, coins 3400", "caller key");
                Assert.NotEqual("关卡 12, coins 3400", secret);
                Assert.Equal("关卡 12, coins 3400", EncryptionTool.DecryptString(secret, "caller key"));
                // a text of two equal blocks: no two blocks of its cipher are equal
                byte[] blocks = Convert.FromBase64String(EncryptionTool.EncryptString("12345678" + "12345678", "caller key"));
                // Each 8-byte slice of the decoded cipher, including any prefix, is added to the
                // set. Add returns false on a repeat, so two equal slices fail the assert.
                HashSet<string> seen = new HashSet<string>();
                for (int i = 0; i < blocks.Length; i += 8)
                {
                    Assert.True(seen.Add(Convert.ToBase64String(blocks, i, 8)));
                }

                // Only log text written after this point is searched, so errors from other code in
                // this Game are not counted.
                int start = game.Log.Length;
                // a string once encrypted with the caller's key (its IV in front)
                Assert.Equal("", EncryptionTool.DecryptString("1EbWMnVGMbC/ADzRZdCcW/JDnvhCupup5ym/cHDoUPQ=", "another key"));
                // Input that is not base64 fails like a wrong key: an empty result and the same
                // logged error.
                Assert.Equal("", EncryptionTool.DecryptString("not base64!", "caller key"));
                // Splitting on the message yields one more piece than there are occurrences, so
                // Length - 1 counts them. Exactly 2 means one entry per failed call.
                Assert.Equal(2, game.Log.Substring(start).Split("Error: DecryptString failed. return empty string.").Length - 1);
            }
        }

        [Fact]
        public void ConversionUtilityConvertsVectorsAnglesAndIdLists()
        {
            // The array's three items become x, y and z in order.
            Assert.Equal(new Vector3(1.5f, -2f, 3f), ConversionUtility.DoubleToVector3(new[] { 1.5, -2.0, 3.0 }));
            // About the up axis, turning from forward to right gives +90 and the reverse gives
            // -90. Both are compared to 3 decimal places.
            Assert.Equal(90f, ConversionUtility.AngleSigned(Vector3.forward, Vector3.right, Vector3.up), 3);
            Assert.Equal(-90f, ConversionUtility.AngleSigned(Vector3.right, Vector3.forward, Vector3.up), 3);

            // Ids are joined with underscores and get no trailing separator; a single id is
            // written alone.
            Assert.Equal("3_14_15", ConversionUtility.ListToString(new List<int> { 3, 14, 15 }));
            Assert.Equal("7", ConversionUtility.ListToString(new List<int> { 7 }));
            Assert.Equal(new List<int> { 3, 14, 15 }, ConversionUtility.StringToList("3_14_15"));
            // An empty list written out and parsed back gives an empty list, not one parsed item.
            Assert.Empty(ConversionUtility.StringToList(ConversionUtility.ListToString(new List<int>())));
        }

        /// <summary>
        /// The copy source; Coins has no counterpart in PlayerView.
        /// </summary>
        public class Player
        {
            public string Name { get; set; }
            public int Level { get; set; }
            public int Coins { get; set; }
        }

        public class PlayerView
        {
            public string Name { get; set; }
            public int Level { get; set; }
            /// <summary>
            /// Title has no setter, so Trans cannot write it and it keeps its own value.
            /// </summary>
            public string Title => "fixed";
        }

        public class Badge
        {
            public string Rank { get; set; }
            /// <summary>
            /// Level is a string here while Player.Level is an int, so this same-named property is
            /// not copied.
            /// </summary>
            public string Level { get; set; }
        }

        [Fact]
        public void TransExpV2CopiesTheWritablePropertiesOfTheSameName()
        {
            // Name and Level are copied across, and Coins is dropped.
            PlayerView view = TransExpV2<Player, PlayerView>.Trans(new Player { Name = "Nurse", Level = 7, Coins = 30 });
            Assert.Equal("Nurse", view.Name);
            Assert.Equal(7, view.Level);
            Assert.Equal("fixed", view.Title);
            // a property the source lacks, or has with another type, is left as it is
            Badge badge = TransExpV2<Player, Badge>.Trans(new Player { Name = "Nurse", Level = 7 });
            Assert.Null(badge.Rank);
            Assert.Null(badge.Level);
        }

        [Fact]
        public void BuffDataShowsItsValuesOnlyInANormalGame()
        {
            // The stored values are set directly. GameDate.GameId alone decides whether the
            // getters show them.
            BuffData buff = new BuffData();
            buff.TwoColorRatio = 0.2f;
            buff.AddStopBallTime = 1.5f;
            try
            {
                // With GameId 0 the getters return the stored values. The unset DoubleScore reads
                // 1 and FiveColorRatio reads 0.
                GameDate.GameId = 0;
                Assert.Equal(0.2f, buff.TwoColorRatio);
                Assert.Equal(1.5f, buff.AddStopBallTime);
                Assert.Equal(1f, buff.DoubleScore);
                Assert.Equal(0f, buff.FiveColorRatio);
                // With GameId 1 the getters return 0, even DoubleScore. Switching back to 0 shows
                // the stored values were kept.
                GameDate.GameId = 1;
                Assert.Equal(0f, buff.TwoColorRatio);
                Assert.Equal(0f, buff.DoubleScore);
                GameDate.GameId = 0;
                Assert.Equal(0.2f, buff.TwoColorRatio);
            }
            finally
            {
                // GameId is static and shared across tests, so it is put back to 0 even if an
                // assert fails.
                GameDate.GameId = 0;
            }
        }

        [Fact]
        public void SimpleEventAddsRemovesAndSendsWithZeroToThreeArguments()
        {
            using (Game game = new Game())
            {
                // Listeners are grouped under the name "T" and by their argument count.
                SimpleEventComponent events = GameEntry.SimpleEvent;
                List<string> got = new List<string>();
                Action none = () => got.Add("0");
                Action<object> one = a => got.Add("1:" + a);
                Action<object, object> two = (a, b) => got.Add("2:" + a + b);
                Action<object, object, object> three = (a, b, c) => got.Add("3:" + a + b + c);

                // AddMsg adds the same delegate twice, so one send calls it twice.
                events.AddMsg("T", none);
                events.AddMsg("T", none);
                events.SendMsg("T");
                Assert.Equal(new[] { "0", "0" }, got);
                // RemoveMsg takes away a single registration, so the next send calls the listener
                // once, giving 3 entries in total.
                events.RemoveMsg("T", none);
                events.SendMsg("T");
                Assert.Equal(3, got.Count);
                events.AddMsg("T", none);
                // RemoveAllMsg drops every remaining registration of that delegate. AddSingleMsg
                // then adds it only once despite two calls, so the send yields one "0".
                events.RemoveAllMsg("T", none);
                events.AddSingleMsg("T", none);
                events.AddSingleMsg("T", none);
                got.Clear();
                events.SendMsg("T");
                Assert.Equal(new[] { "0" }, got);

                // `one` is added by AddMsg and AddSingleMsg, and `three` by AddSingleMsg twice,
                // yet each is called once. Each SendMsg overload calls only listeners with its own
                // argument count, so `none` is not called here.
                events.AddMsg("T", one);
                events.AddSingleMsg("T", one);
                events.AddMsg("T", two);
                events.AddSingleMsg("T", three);
                events.AddSingleMsg("T", three);
                got.Clear();
                events.SendMsg("T", 1);
                events.SendMsg("T", 1, 2);
                events.SendMsg("T", 1, 2, 3);
                Assert.Equal(new[] { "1:1", "2:12", "3:123" }, got);

                // RemoveMsg of `none` clears its single remaining registration, leaving no
                // listener for any argument count.
                events.RemoveAllMsg("T", one);
                events.RemoveMsg("T", two);
                events.RemoveMsg("T", three);
                events.RemoveMsg("T", none);
                got.Clear();
                events.SendMsg("T");
                events.SendMsg("T", 1);
                events.SendMsg("T", 1, 2);
                events.SendMsg("T", 1, 2, 3);
                Assert.Empty(got);

                // names nobody listens to
                events.SendMsg("Nobody");
                // Sending to, or removing from, a name nobody registered does nothing and does not
                // throw.
                events.SendMsg("Nobody", 1, 2, 3);
                events.RemoveMsg("Nobody", one);
                events.RemoveAllMsg("Nobody", none);
                Assert.Empty(got);
            }
        }

        [Fact]
        public void LocalizationLoadsADictionaryByNameAndWarnsOfAnEmptyName()
        {
            using (Game game = new Game())
            {
                int start = game.Log.Length;
                // An empty name only logs a warning. "Default" with Bytes resolves to the
                // ChineseSimplified dictionaries folder with a .bytes extension.
                GameEntry.Localization.LoadDictionary("", LoadType.Text);
                GameEntry.Localization.LoadDictionary("Default", LoadType.Bytes);
                string log = game.Log.Substring(start);
                Assert.Contains("Warning: Dictionary name is invalid.", log);
                Assert.Contains("Dictionary 'Default' (Assets/GameMain/Res/Localization/ChineseSimplified/Dictionaries/Default.bytes)", log);
                // The empty name never reaches the load path, so no entry for it appears.
                Assert.DoesNotContain("Dictionary ''", log);
            }
        }

        [Fact]
        public void CSTestPacketRoundTripsItsNameAsProtobufField1()
        {
            MemoryStream stream = new MemoryStream();
            Serializer.Serialize(stream, new CSTest { Name = "病毒" });
            byte[] bytes = stream.ToArray();
            // 0x0A is the protobuf key for field 1 with the length-delimited wire type: (1 << 3) |
            // 2.
            Assert.Equal(0x0A, bytes[0]);
            stream.Position = 0;
            CSTest packet = Serializer.Deserialize<CSTest>(stream);
            Assert.Equal("病毒", packet.Name);
            // Id was never set before serializing, yet reads 5 after deserializing.
            Assert.Equal(5, packet.Id);
        }

        [Fact]
        public void ReferenceCollectorLooksUpItsKeysAfterDeserialization()
        {
            using (Game game = new Game())
            {
                // A parent with one child, plus a Material that lives outside the hierarchy.
                GameObject panel = new GameObject("Panel");
                GameObject icon = new GameObject("Icon");
                icon.transform.SetParent(panel.transform);
                Material shared = new Material((Shader)null);
                ReferenceCollector collector = panel.AddComponent<ReferenceCollector>();
                collector.data.Add(new ReferenceCollectorData { key = "icon", gameObject = icon });
                collector.data.Add(new ReferenceCollectorData { key = "mat", gameObject = shared });
                // A second "icon" entry points at the panel. Get still returns the Icon child, so
                // the earlier entry wins for a duplicate key.
                collector.data.Add(new ReferenceCollectorData { key = "icon", gameObject = panel });

                // In the clone, references to objects inside the copied hierarchy point at the
                // copies. The outside Material stays the same instance.
                ReferenceCollector copy = UnityEngine.Object.Instantiate(panel).GetComponent<ReferenceCollector>();
                GameObject copiedIcon = copy.Get<GameObject>("icon");
                Assert.Equal("Icon", copiedIcon.name);
                Assert.Same(copy.transform.GetChild(0).gameObject, copiedIcon);
                Assert.Same(shared, copy.Get<Material>("mat"));
                Assert.Same(shared, copy.GetObject("mat"));
                // A key holding an object of another type gives null from Get<T>, as does a key
                // that does not exist.
                Assert.Null(copy.Get<Material>("icon"));
                Assert.Null(copy.Get<GameObject>("none"));
                Assert.Null(copy.GetObject("none"));
            }
        }

        [Fact]
        public void LoadResourceAsyncAnswersSuccessWithTheAssetOrFailure()
        {
            using (Game game = new Game())
            {
                // The priority 0 and user data "mine" pass through to the success result.
                Task<LoadInfo> found = ResourcesUtiliy.LoadResourceAsync("Assets/GameMain/Res/DataTables/Props.txt", 0, "mine");
                Task<LoadInfo> missing = ResourcesUtiliy.LoadResourceAsync("Assets/GameMain/Res/DataTables/None.txt");
                // The tasks complete only as the framework runs, so time is advanced before Result
                // is read.
                game.Run("wait 0.1");

                LoadInfoSuccess success = Assert.IsType<LoadInfoSuccess>(found.Result);
                Assert.Contains("同色消除", Assert.IsType<TextAsset>(success.Asset).text);
                Assert.Equal("mine", success.UserData);
                LoadInfoFail fail = Assert.IsType<LoadInfoFail>(missing.Result);
                // A missing asset gives a failure result with status NotExist and the requested
                // asset name echoed back.
                Assert.Equal(LoadResourceStatus.NotExist, fail.Status);
                Assert.Equal("Assets/GameMain/Res/DataTables/None.txt", fail.AssetName);
            }
        }
    }
}
