// Stand-in for the barcode-picker SDK (namespace DraveLix.Android): there is no licence key and no camera on the stand-in device, so the picker never recognises a code.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Widget;
using DraveLix.Android.Recognition;

namespace DraveLix.Android
{
	public static class EvsanixLicense
	{
		public static string AppKey { get; set; }
	}

	public interface IOnScanListener : IJavaObject
	{
		void DidScan(IScanSession session);
	}

	public interface IScanSession : IJavaObject
	{
		IList<Barcode> NewlyRecognizedCodes { get; }
		void StopScanning();
	}

	/// <summary>The camera preview with the scanner; on the stand-in device no frames arrive, so DidScan is never called.</summary>
	public class BarcodePicker : FrameLayout
	{
		private IOnScanListener _listener;

		public BarcodePicker(Context context, ScanSettings settings) : base(context)
		{
			Settings = settings;
		}

		public ScanSettings Settings { get; }
		public bool IsScanning { get; private set; }
		public void SetOnScanListener(IOnScanListener listener) => _listener = listener;
		public void StartScanning() => IsScanning = true;
		public void StopScanning() => IsScanning = false;
	}

	public class ScanCase : Java.Lang.Object { }
}

namespace DraveLix.Android.Recognition
{
	public class Barcode : Java.Lang.Object
	{
		public const int SymbologyEan13 = 1;
		public const int SymbologyEan8 = 2;
		public const int SymbologyUpca = 3;
		public const int SymbologyUpce = 4;
		public const int SymbologyCode128 = 5;
		public const int SymbologyCode39 = 6;
		public const int SymbologyItf = 7;
		public const int SymbologyQr = 8;
		public const int SymbologyDatamatrix = 9;
		public const int SymbologyPdf417 = 10;
		public static readonly int[] AllSymbologies = { SymbologyEan13, SymbologyEan8, SymbologyUpca, SymbologyUpce, SymbologyCode128, SymbologyCode39, SymbologyItf, SymbologyQr, SymbologyDatamatrix, SymbologyPdf417 };

		public string Data { get; internal set; }
		public string SymbologyName { get; internal set; }
		public byte[] GetRawData() => Data == null ? null : System.Text.Encoding.UTF8.GetBytes(Data);
	}

	public class ScanSettings : Java.Lang.Object
	{
		private readonly Dictionary<int, SymbologySettings> _symbologies = new Dictionary<int, SymbologySettings>();

		private ScanSettings() { }

		public static ScanSettings Create() => new ScanSettings();

		public bool RestrictedAreaScanningEnabled { get; set; }

		public SymbologySettings GetSymbologySettings(int symbology)
		{
			if (!_symbologies.TryGetValue(symbology, out var s))
				_symbologies[symbology] = s = new SymbologySettings();
			return s;
		}

		public void SetSymbologyEnabled(int symbology, bool enabled) => GetSymbologySettings(symbology).Enabled = enabled;
	}

	public class SymbologySettings : Java.Lang.Object
	{
		public bool Enabled { get; set; }
		public short[] ActiveSymbolCounts { get; private set; }
		public void SetActiveSymbolCounts(short[] counts) => ActiveSymbolCounts = counts;
	}
}
