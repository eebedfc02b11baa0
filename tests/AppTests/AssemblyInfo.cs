// Windows Forms under Mono (libgdiplus text layout) is not safe on several test threads at once:
// the tile and dialog tests run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
