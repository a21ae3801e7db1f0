using Xunit;

// The game keeps its state in statics and one scene at a time, so tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
