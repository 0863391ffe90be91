using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Weltador.Mobile.MWorkOrder.Tests")]
