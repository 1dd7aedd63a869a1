using Xunit;

// WinForms controls under Mono must not be created from several threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
