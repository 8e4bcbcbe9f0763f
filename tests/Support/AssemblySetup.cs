using Xunit;

// The product keeps its settings (web API address, caches, loggers) in statics: the tests share them,
// so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
