[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Host")]
