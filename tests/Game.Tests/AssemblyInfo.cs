using Xunit;

// The engine stand-in's state (scene, time, input) is shared: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
