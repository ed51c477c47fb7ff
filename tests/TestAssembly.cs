using Xunit;

// The program's classes keep process-wide singletons (Parameters, EikonDM, registry, current folder):
// tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
