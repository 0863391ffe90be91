/*
 * Sends app telemetry to Application Insights through one TelemetryClient that the constructor
 * builds for the given instrumentation key. Identify writes device, user and global properties
 * into that client's context, so later items tracked through the same client carry them, and then
 * records an "Identify" system event. TrackEvent, TrackException, TrackDependency and TrackTime
 * add device-local date and time strings to each item they send. TrackTime(name) returns a
 * TrackedTime object whose Dispose reports the elapsed time back through the other TrackTime
 * overload. Dispose flushes the client and switches telemetry off on
 * TelemetryConfiguration.Active.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Weltador.Cloud.Client.Exceptions;
using WelriVio.AppData.Execution;
using WelriVio.Utility;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.DependencyCollector;
using Microsoft.ApplicationInsights.Extensibility;

namespace WelriVio.MsAppInsights;

internal sealed class MsAppInsightsLogger : IInsightsLogger, IDisposable
{
	#region Private attributes
	private readonly TelemetryClient _tc;
	#endregion

	#region Life cycle
	public string InstrumentationKey { get; }
	private readonly DependencyTrackingTelemetryModule _dependencyTrackingModule = new DependencyTrackingTelemetryModule();
	public MsAppInsightsLogger(string instrumentationKey)
	{
		var configuration = TelemetryConfiguration.CreateDefault();
		configuration.InstrumentationKey = instrumentationKey;
		configuration.DisableTelemetry = false;
		_tc = new TelemetryClient(configuration);
		_tc.InstrumentationKey = instrumentationKey;
		_tc.Context.Component.Version = ApplicationInfo.FrameworkVersion.ToString();
		_tc.Context.Session.Id = Guid.NewGuid().ToString();
		_tc.Context.Device.OperatingSystem = DeviceInfo.OperatingSystem + " " + DeviceInfo.OperatingSystemVersion;
		_tc.Context.Device.Model = DeviceInfo.Manufacturer + " " + DeviceInfo.Model;
		// The device type is left unset when the operating system is MobileWeb.
		if (DeviceInfo.OperatingSystem != Utility.OperatingSystem.MobileWeb)
		{
			_tc.Context.Device.Type = DeviceInfo.Type.ToString();
		}
		InstrumentationKey = instrumentationKey;

		// Outgoing calls to core.windows.net hosts get no correlation headers, while Service Bus
		// and Event Hubs diagnostic activities are tracked as dependencies.
		_dependencyTrackingModule.ExcludeComponentCorrelationHttpHeadersOnDomains.Add("core.windows.net");
		_dependencyTrackingModule.IncludeDiagnosticSourceActivities.Add("Microsoft.Azure.ServiceBus");
		_dependencyTrackingModule.IncludeDiagnosticSourceActivities.Add("Microsoft.Azure.EventHubs");

		// The dependency module is initialized with its own second configuration, not the one
		// behind _tc.
		var tConfiguration = TelemetryConfiguration.CreateDefault();
		tConfiguration.InstrumentationKey = instrumentationKey;
		tConfiguration.DisableTelemetry = false;
		tConfiguration.TelemetryInitializers.Add(new HttpDependenciesParsingTelemetryInitializer());

		_dependencyTrackingModule.Initialize(tConfiguration);
	}
	#endregion

	public void Identify(string id, IDictionary<string, object> properties = null)
	{
		object appName = null;
		// These empty-string defaults survive only when properties is null, because TryGetValue
		// sets its out value to null for any missing key.
		object accountId = string.Empty;
		object userId = string.Empty;
		object deviceIdProperty = string.Empty;
		if (properties != null)
		{
			properties.TryGetValue("AppName", out appName);
			properties.TryGetValue("System", out accountId);
			properties.TryGetValue("User", out userId);
			properties.TryGetValue("DeviceId", out deviceIdProperty);
		}
		// A missing or null DeviceId leaves the DeviceId global property unset rather than empty.
		var deviceId = deviceIdProperty != null ? ObjectConverter.ToString(deviceIdProperty) : string.Empty;

		_tc.Context.Device.Id = id;
		_tc.Context.GlobalProperties["AppName"] = ObjectConverter.ToString(appName);
		if (!string.IsNullOrEmpty(deviceId))
		{
			_tc.Context.GlobalProperties["DeviceId"] = deviceId;
		}

		_tc.Context.User.AccountId = ObjectConverter.ToString(accountId);
		_tc.Context.User.Id = ObjectConverter.ToString(userId);
		_tc.Context.User.AuthenticatedUserId = ObjectConverter.ToString(userId);

		var props = new Dictionary<string, object>
		{
			{"DeviceTimeZone", TimeZoneInfo.Local.DisplayName}
		};

		TrackEvent("Identify", Insights.SystemEventType, props);
		// The flush runs on the thread pool and is not awaited, so Identify returns before the
		// data is sent.
		Task.Run(() => _tc.Flush());
	}

	/// <summary>
	/// Offline CloudExceptions and exceptions that ExecuteResult.IsUserError classifies as user
	/// errors are never sent. Anything else is sent and flushed at once.
	/// </summary>
	public void TrackException(ExceptionType type, Exception ex)
	{
		// to avoid noise we don't send offline errors to AI
		if ((ex as CloudException)?.ErrorType == CloudErrorType.Offline)
		{
			return;
		}

		var eventProperties = new Dictionary<string, string>
		{
			{ "DeviceDate", GetDeviceDate() },
			{ "DeviceTime", GetDeviceTime() }
		};

		if (!ExecuteResult.IsUserError(ex))
		{
			_tc.TrackException(ex, eventProperties);
			// we need to call Flush() here because of crash reports, we will lose it otherwise as app will be closed already
			_tc.Flush();
		}
	}

	public void TrackEvent(string name, string type = null, IDictionary<string, object> properties = null)
	{
		// Caller values are stringified first, so EventType, DeviceDate and DeviceTime overwrite
		// any caller keys with the same names.
		var props = Props(properties);

		if (type != null)
		{
			props["EventType"] = type;
		}
		props["DeviceDate"] = GetDeviceDate();
		props["DeviceTime"] = GetDeviceTime();
		_tc.TrackEvent(name, props);
	}

	public void TrackDependency(string name, string data, string target, string type, DateTime startTime, TimeSpan duration, bool success)
	{
		var dependencyTelemetry = new DependencyTelemetry
		{
			Name = name,
			Data = data,
			Target = target,
			Type = type,
			Timestamp = startTime,
			Duration = duration,
			Success = success
		};

		dependencyTelemetry.Properties.Add("DeviceDate", GetDeviceDate());
		dependencyTelemetry.Properties.Add("DeviceTime", GetDeviceTime());

		_tc.TrackDependency(dependencyTelemetry);
	}

	public void TrackTime(string name, DateTimeOffset start, TimeSpan duration, IDictionary<string, object> properties = null)
	{
		var ev = new EventTelemetry(name);
		ev.Timestamp = start;
		ev.Metrics.Add("Duration", duration.TotalMilliseconds);
		ev.Properties.Add("EventType", Insights.PerformanceEventType);
		ev.Properties.Add("DeviceDate", GetDeviceDate());
		ev.Properties.Add("DeviceTime", GetDeviceTime());
		// Caller keys are added with Add, so a key named EventType, DeviceDate or DeviceTime
		// throws ArgumentException here. Null values become empty strings through
		// Convert.ToString.
		if (properties != null && properties.Count > 0)
		{
			foreach (string key in properties.Keys)
			{
				ev.Properties.Add(key, Convert.ToString(properties[key]));
			}
		}
		_tc.TrackEvent(ev);
	}

	public IDisposable TrackTime(string name)
	{
		return new TrackedTime(this, name);
	}

	#region Helpers
	private static string GetDeviceDate()
	{
		// Uses the device's local clock. A time of 2:05:09 PM gives "14:05:09" from GetDeviceTime.
		return DateTime.Now.ToString("yyyy-MM-dd");
	}
	private static string GetDeviceTime()
	{
		return DateTime.Now.ToString("HH:mm:ss");
	}
	/// <summary>
	/// Entries whose value is null are dropped, and the rest are stringified with ObjectConverter.
	/// </summary>
	private static Dictionary<string, string> Props(IDictionary<string, object> properties)
	{
		if (properties == null)
		{
			return new Dictionary<string, string>();
		}
		var props = new Dictionary<string, string>();
		foreach (var opair in properties)
		{
			if (opair.Value != null)
			{
				props[opair.Key] = ObjectConverter.ToString(opair.Value);
			}
		}
		return props;
	}
	#endregion

	#region Dispose

	public void Dispose()
	{
		_tc.Flush();
		// Active is the process-wide default configuration, not either configuration created in
		// the constructor.
		TelemetryConfiguration.Active.DisableTelemetry = true;
	}
	#endregion

	#region Auxiliary logic for tracking time of arbitrary activity
	/// <summary>
	/// The start timestamp comes from the wall clock and the duration from a Stopwatch. Each call
	/// to Dispose sends another timing event with the elapsed time measured so far.
	/// </summary>
	sealed class TrackedTime : IDisposable
	{
		readonly IInsightsLogger _logger;
		readonly Stopwatch _sw;
		readonly DateTimeOffset _start;
		readonly string _name;

		public TrackedTime(IInsightsLogger logger, string name)
		{
			_logger = logger;
			_name = name;
			this._start = DateTimeOffset.Now;
			this._sw = Stopwatch.StartNew();
		}

		public void Dispose()
		{
			var duration = this._sw.Elapsed;
			// No extra properties are passed, so the event carries only EventType, DeviceDate and
			// DeviceTime.
			_logger.TrackTime(_name, _start, duration);
		}
	}
	#endregion
}
