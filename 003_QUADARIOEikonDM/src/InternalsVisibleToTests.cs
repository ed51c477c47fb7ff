// The tests drive the program's internal classes (Parameters, EikonDM, the serializer...).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("EikonDM.Tests")]
