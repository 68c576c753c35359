// The application is a static singleton: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
