/*
 * Loads the UI meta model from an XML resource embedded in this assembly and binds it to the given
 * database meta model.
 */
using System.Reflection;
using WelriVio.Database;
using WelriVio.UI.Model;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Data.Utility
{
    public static class UiMetaModelUtils
    {
        public static IUiMetaModel CreateUiMetaModel(IMetaModel metaModel, ILogger logger)
        {
            var sourceAssembly = typeof(UiMetaModelUtils).GetTypeInfo().Assembly;
            // The resource name is the assembly's simple name followed by ".UiMetaModelData.xml",
            // so renaming either one changes the lookup.
            var stream = sourceAssembly.GetManifestResourceStream(sourceAssembly.GetName().Name + ".UiMetaModelData.xml");
            ILogger noLogger = null;
            return UiMetaModel.FromStream(stream, metaModel, noLogger);
        }
    }
}
