// The tests drive the program's internal classes (Parameters, EikonDM, the serializer...).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("EikonDM.Tests")]
// The exe's start reads the product files through EikonDMUtilities, which lives here beside AssemblyResolver.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("EikonDM")]
