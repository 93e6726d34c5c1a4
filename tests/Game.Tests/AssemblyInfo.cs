using Xunit;

// The Unity stand-in is global state (objects, scenes, time): tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
