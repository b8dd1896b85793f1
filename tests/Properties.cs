using Xunit;

// Tests change the working folder and share the stand-ins' state, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
