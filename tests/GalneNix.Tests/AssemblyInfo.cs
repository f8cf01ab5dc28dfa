using Xunit;

// The hearing-aid stand-in, the app's container and AppData are one per process, as on a phone.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
