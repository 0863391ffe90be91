/*
 * Declares toast messages, optionally with a click callback, plus a Top/Centre/Bottom location
 * enum.
 */
using System;

namespace Weltador.Mobile.MWorkOrder.Core.Services
{
    public interface IToastService
    {
        void Show(string message);

        void Show(string message, Action onClick);
    }

    public enum ToastLocation
    {
        Top,

        Centre,

        Bottom,
    }
}
