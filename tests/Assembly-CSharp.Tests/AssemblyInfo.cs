using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

// The engine stand-in keeps one scene and one frame loop, as Unity does, so tests run one at a time,
// in the order of their names wherever the tests are built, and each starts from the same state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("ByNameOrderer", "Assembly-CSharp.Tests")]
[assembly: TestCaseOrderer("ByNameOrderer", "Assembly-CSharp.Tests")]
[assembly: StartFromTheSameState]

public class ByNameOrderer : ITestCollectionOrderer, ITestCaseOrderer
{
	public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
	{
		return testCollections.OrderBy(c => c.DisplayName, StringComparer.Ordinal);
	}

	public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
	{
		return testCases.OrderBy(c => c.DisplayName, StringComparer.Ordinal);
	}
}

/// <summary>Clears what a test's mission leaves in the game's statics for the next test; after a test,
/// what it loads by path is the program's own again (the Resources beside the build, no test's tables
/// or prefabs).</summary>
public class StartFromTheSameStateAttribute : BeforeAfterTestAttribute
{
	public override void Before(MethodInfo methodUnderTest)
	{
		PluginManagerConst.MissionIDString = string.Empty;
	}

	public override void After(MethodInfo methodUnderTest)
	{
		UnityEngine.Resources.RootPath = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
		foreach (string field in new[] { "s_registered", "s_loaded" })
			((System.Collections.IDictionary)typeof(UnityEngine.Resources).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
	}
}
