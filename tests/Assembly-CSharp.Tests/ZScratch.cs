using System.Text.Json.Nodes;
using Xunit;
public class ZScratch
{
	static string Call(ServerWorld world, string session, JsonObject body)
	{
		body["session_id"] = session; body["sname"] = "s1"; body["role_id"] = "warrior";
		var r = world.Servers.Game.Handle(new StandInServer.EdgeRequest { Type = "bnre", Payload = body.ToJsonString() });
		return r.Status + " " + r.Payload;
	}
	[Fact]
	public void Probe()
	{
		using (ServerWorld world = BattleKit.Play(5, "{\"chapter_1_1\":0}", null))
		{
			string session = world.Servers.Data.OpenSession(world.Servers.Data.Accounts[0] as JsonObject);
			System.Console.WriteLine("REPLY " + Call(world, session, new JsonObject { ["messageType"] = "mission.battle_start", ["battle_type"] = "PlayerStory", ["story_id"] = "chapter_1_1", ["mission_id"] = "m_1_1", ["chapter_id"] = "chapter_1" }).Substring(0, 100));
			System.Console.WriteLine("REPLY " + Call(world, session, JsonNode.Parse("{\"messageType\":\"mission.battle_end\",\"battle_type\":\"PlayerStory\",\"loot\":{\"gem_red\":2},\"rating\":{\"solo\":true,\"time\":0,\"hurt\":0,\"succ\":true},\"succ\":true}").AsObject()));
		}
	}
}
