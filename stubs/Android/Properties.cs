// Stand-in for Android: the host does Android's part (launching, the screen, taps), so it sees the internals.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("AndroidHost")]
