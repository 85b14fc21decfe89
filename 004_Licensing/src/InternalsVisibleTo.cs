using System.Runtime.CompilerServices;

// The tests reach the library's internal classes (LicenseChecker, the PDF font and security parts).
[assembly: InternalsVisibleTo("QUAVIRA.Tests")]
