using Xunit;

// The parts keep their paths and the game scanner's pipe in static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
