/*
 * Reads back the record FBHelper builds for an id and a level. Under the id sits a string of JSON,
 * which must be parsed again to reach local_Level; the star count it does not set reads 0.
 */
using SimpleJSON;
using Xunit;

namespace RalbeVex.Tests
{
    public class JsonTests
    {
        [Fact]
        public void TheUserRecordPostedToTheProgressStoreReadsBackItsLevel()
        {
            string json = FBHelper.GetUserRecoardJson("100000000000001", "local_Level", 12);

            JSONNode root = JSON.Parse(json);
            JSONNode record = JSON.Parse(root["100000000000001"].Value);
            Assert.Equal(12, record["local_Level"].AsInt);
            Assert.Equal("12", record["local_Level"].Value);
            Assert.Equal(0, record["local_StarCount"].AsInt);
        }
    }
}
