/*
 * Checks MissionManager's missions for each level. It covers the single mission of level 17 and
 * its aims, and that each level's aims ask for candies the level can drop. It also checks that
 * each level's missions are all reached from the rank-zero ones, how aim pairs are parsed, and
 * that a sub-mission ranks below its parent.
 */
using System.Collections.Generic;
using System.Linq;
using RalbeVex.Public;
using Xunit;

namespace RalbeVex.Tests
{
    // The missions of each level (MissionManager over Data/mission) that a battle plays for.
    public class MissionTests : GameTest
    {
        public MissionTests()
            : base("mission")
        {
            AY_Data.AddResourceCategory("gameparams", "Data/gameparams");
        }

        [Fact]
        public void ALevelsMissionsAreTheOnesListedAndOpenByOrder()
        {
            List<Mission> missions = MissionManager.Instance.GetLevelMissionInfo(17);

            Assert.Equal(new[] { "L17_1" }, missions.Select(m => m.ID));
            Mission first = missions.Single(m => m.ID == "L17_1");
            Assert.Equal(3, first.aimCollections.Count);
            // Each of the three aims asks for 13 items. As the only mission, L17_1 is rank zero
            // and the depth is 1.
            Assert.All(first.aimCollections.Values, count => Assert.Equal(13, count));
            Assert.Equal(new[] { "L17_1" }, MissionManager.GetLevelRankZeroShouldActiveMissions(missions).Select(m => m.ID));
            Assert.Equal(1, MissionManager.GetMissionDepth(MissionManager.Instance.levelMissions[17]));
        }

        [Fact]
        public void EveryMissionOfALevelStartsAndAsksForCandiesItCanDrop()
        {
            foreach (LevelInfo level in LevelsDataMngr.Instance.levelsDic.Values)
            {
                List<string> collections = MissionManager.Instance.GetLevelAllCollections(level.levelID);

                Assert.NotEmpty(collections);
                Assert.All(collections, id => Assert.Contains(id, level.candyList));

                // The battle starts the lowest order, and each started mission starts its children.
                List<Mission> missions = MissionManager.Instance.GetLevelMissionInfo(level.levelID);
                HashSet<string> started = new HashSet<string>();
                Queue<Mission> next = new Queue<Mission>(MissionManager.GetLevelRankZeroShouldActiveMissions(missions));
                while (next.Count > 0)
                {
                    Mission m = next.Dequeue();
                    started.Add(m.ID);
                    // A null subMissions list counts as no children.
                    foreach (string child in m.subMissions ?? new List<string>())
                    {
                        next.Enqueue(MissionManager.Instance.allMissions[child]);
                    }
                }
                // Both sides are sorted, so the order of the walk does not matter. The set counts
                // a mission reached twice only once.
                Assert.Equal(missions.Select(m => m.ID).OrderBy(id => id), started.OrderBy(id => id));
            }
        }

        [Fact]
        public void MalformedPairsAreSkippedAndARepeatedItemKeepsItsFirstCount()
        {
            // Only candy_red|4 and ingre_red|2 survive. A token with no count, such as candy_blue,
            // and the non-numeric candy_green|x are dropped, and the later candy_red|9 is ignored.
            Dictionary<string, int> aims = MissionManager.Instance.ParseCollections(4,
                "1,M,1,null,candy_red|4,candy_blue,candy_red|9,candy_green|x,ingre_red|2".Split(','));

            Assert.Equal(new Dictionary<string, int> { { "candy_red", 4 }, { "ingre_red", 2 } }, aims);
        }

        [Fact]
        public void ASubMissionRanksBelowItsParent()
        {
            // The child is built with the parent's ID, and the parent lists the child, so the two
            // are linked both ways.
            Mission parent = new Mission("T_parent", null, 999, 1, new Dictionary<string, int>());
            Mission child = new Mission("T_child", "T_parent", 999, 1, new Dictionary<string, int> { { "candy_red", 3 } });
            parent.subMissions = new List<string> { "T_child" };
            Dictionary<string, Mission> level = new Dictionary<string, Mission> { { parent.ID, parent }, { child.ID, child } };
            // The two missions go into the shared allMissions and are removed in finally, so later
            // tests see only the loaded data.
            MissionManager.Instance.allMissions.Add(parent.ID, parent);
            MissionManager.Instance.allMissions.Add(child.ID, child);
            try
            {
                Dictionary<int, List<Mission>> ranks = MissionManager.GetLevelRankMission(level);

                Assert.Equal(2, MissionManager.GetMissionDepth(level));
                // Rank 0 holds only the parent, rank 1 only the child, and the depth is 2.
                Assert.Equal(new[] { parent }, ranks[0]);
                Assert.Equal(new[] { child }, ranks[1]);
            }
            finally
            {
                MissionManager.Instance.allMissions.Remove(parent.ID);
                MissionManager.Instance.allMissions.Remove(child.ID);
            }
        }
    }
}
