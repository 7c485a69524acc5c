using Xunit;

// The engine stand-in keeps one scene and one frame loop, as Unity does, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
