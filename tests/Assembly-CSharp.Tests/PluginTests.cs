/*
 * Checks that a screen's Lua script is read from a text file under the Resources root and run
 * against that screen's objects. On start the script labels each child UILabel with the screen's
 * name and index, and on a message it copies the message into the sender's label. Each test
 * instance gets its own temporary folder for persistent data and resources. The engine host is
 * reset on the way in and out, so no objects or paths carry over between tests.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// Plug-ins: a screen's Lua script (LuaStart, through LuaInterface over NLua) loaded by EWDataManager
// from a downloaded bundle or Resources, and PluginManager's trace events through the analytics
// plug-ins.
public class PluginTests : IDisposable
{
	readonly string _folder = Path.Combine(Path.GetTempPath(), "boot-plugins-" + Guid.NewGuid().ToString("N"));
	readonly string _oldResources = Resources.RootPath;
	/// <summary>
	/// The script path is unique per instance and has no extension: LuaStart._luaCodePath gets it
	/// bare, and ".txt" is added only when the file is written.
	/// </summary>
	readonly string _script = "LuaTest" + Guid.NewGuid().ToString("N") + "/screen";

	public PluginTests()
	{
		EngineHost.Reset();
		Application.persistentDataPath = _folder;
		Resources.RootPath = Path.Combine(_folder, "Resources");
	}

	public void Dispose()
	{
		// Resources.RootPath is static, so the original root is restored for later tests.
		Resources.RootPath = _oldResources;
		EngineHost.Reset();
		if (Directory.Exists(_folder))
			Directory.Delete(_folder, true);
	}

	[Fact]
	public void LuaStartRunsTheScreensScriptOnItsObjects()
	{
		string file = Path.Combine(Resources.RootPath, _script + ".txt");
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllText(file,
			"luanet.load_assembly('Assembly-CSharp')\n" +
			"local LuaUtils = luanet.import_type('LuaUtils')\n" +
			"local labelType = '" + typeof(UILabel).AssemblyQualifiedName + "'\n" +
			"function OnStart(root)\n" +
			"  local labels = LuaUtils.GetComponentsInChild(root, labelType)\n" +
			"  for i = 0, labels.Length - 1 do labels[i].text = LuaUtils.StringFromat('{0} #{1}', root.name, i) end\n" +
			"end\n" +
			"function OnMessage(message, sender)\n" +
			"  LuaUtils.GetComponentsInChild(sender, labelType)[0].text = message\n" +
			"end\n");

		// The data manager is created outside BeginBuild/EndBuild, unlike the screen and its
		// label.
		new GameObject("GlobalManager").AddComponent<EWDataManager>();
		EngineHost.BeginBuild();
		GameObject screen = new GameObject("Shop");
		LuaStart lua = screen.AddComponent<LuaStart>();
		lua._luaCodePath = _script;
		UILabel title = new GameObject("Title").AddComponent<UILabel>();
		title.transform.parent = screen.transform;
		EngineHost.EndBuild();

		lua.Run(screen);
		// "Shop #0" comes from the root name "Shop" and index 0 of the only label, formatted
		// through '{0} #{1}'.
		Assert.Equal("Shop #0", title.text);
		lua.OnMessage("Message_buy_button", title.gameObject);
		Assert.Equal("Message_buy_button", title.text);
	}
}
