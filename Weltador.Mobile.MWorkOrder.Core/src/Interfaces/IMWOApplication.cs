/*
 * Extends ITouchApp and IResolver with database export and an application-focused notification.
 */
using System.Threading.Tasks;
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Core.Interfaces
{
    public interface IMWOApplication : ITouchApp, IResolver
    {
        Task ExportDatabase();

        void NotifyApplicationFocused(bool showToast);
    }
}
