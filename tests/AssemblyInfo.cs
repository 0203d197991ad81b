using Xunit;

// Remoting channels and port 9451 are process-wide: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
