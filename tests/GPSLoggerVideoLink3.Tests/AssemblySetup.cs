using Xunit;

// The windows share Mono's one WinForms thread state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
