using System.Runtime.CompilerServices;

// The tests drive the ticket inspection and its helpers, which are internal.
[assembly: InternalsVisibleTo("Pelvirio.Tests")]
