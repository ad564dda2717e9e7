using System.Collections.Generic;
using System.Linq;
using LitJson;
using Xunit;

namespace Genome3D.Tests
{
    public class PackageTests
    {
        [Fact]
        public void LitJsonReadsTheShapesTheScriptsRead()
        {
            JsonData list = JsonMapper.ToObject("{\"Databases\":[{\"version\":2,\"path\":\"Default\",\"json\":\"Default/Database.json\"}]}");
            Assert.Equal(1, list["Databases"].Count);
            Assert.Equal("2", list["Databases"][0]["version"].ToString());
            Assert.Equal("Default/Database.json", list["Databases"][0]["json"].ToString());

            JsonData database = JsonMapper.ToObject(
                "{\"Info\":[{\"database_path\":\"https://genome-server.example/db/\"}]," +
                "\"Database\":[{\"full_path\":\"https://genome-server.example/db/Human/1.csv\",\"local_path\":\"Human/1.csv\"}," +
                "{\"full_path\":\"https://genome-server.example/db/Human/2.csv\",\"local_path\":\"Human/2.csv\"}]}");
            Assert.Equal("https://genome-server.example/db/", database["Info"][0]["database_path"].ToString());
            Assert.Equal(2, database["Database"].Count);
            Assert.Equal("Human/2.csv", database["Database"][1]["local_path"].ToString());
            Assert.Throws<KeyNotFoundException>(() => database["Databases"]);

            JsonData diseases = JsonMapper.ToObject("{\"DiseaseGenes\":{\"Cystic fibrosis\":[\"CFTR\"],\"Alzheimer disease\":[\"APP\",\"PSEN1\"]}}");
            Assert.Equal(new[] { "Cystic fibrosis", "Alzheimer disease" }, diseases["DiseaseGenes"].Keys.ToArray());
            Assert.Equal(2, diseases["DiseaseGenes"]["Alzheimer disease"].Count);
            Assert.Equal("PSEN1", diseases["DiseaseGenes"]["Alzheimer disease"][1].ToString());
            Assert.Equal("CFTR", diseases[0][0][0].ToString());
            Assert.Equal("JsonData object", diseases["DiseaseGenes"].ToString());

            JsonData login = JsonMapper.ToObject("{\"access_token\":\"abc\",\"refresh_token\":null,\"expires\":3000000000,\"ok\":true}");
            Assert.Equal("abc", login["access_token"].ToString());
            Assert.Null(login["refresh_token"]);
            Assert.Equal("3000000000", login["expires"].ToString());
            Assert.Equal("True", login["ok"].ToString());
            Assert.Equal("{\"id\":1,\"size\":[3,3]}", JsonMapper.ToObject("{\"puzzles\":[{\"id\":1,\"size\":[3,3]}]}")["puzzles"][0].ToJson());
        }
    }
}
