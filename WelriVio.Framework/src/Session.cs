/*
 * Wraps a per-user child of the application Unity container and, while initialized, a second child
 * of that child, and resolves from the inner one first. SetIsInitialized creates or disposes the
 * inner container and is ignored once disposal has begun. Dispose releases the inner container,
 * then the session container, and raises Disposed once; the finalizer path does nothing.
 */
using Unity;
using System;

namespace WelriVio.Framework
{
	public class Session : IResolver, IDisposable
	{
		public event EventHandler Disposed;

		public bool HasEnded => this.IsDisposing;

		public bool IsTryMe { get; set; }

		public string UserName { get; private set; }

		public bool IsInitialized => this.InitializedUnityContainer != null;

		public IUnityContainer SessionUnityContainer { get; private set; }

		public IUnityContainer InitializedUnityContainer { get; private set; }

		protected bool IsDisposing { get; private set; }

		public Session(IUnityContainer appUnityContiner, string userName)
		{
			if (appUnityContiner == null)
				throw new ArgumentNullException(nameof(appUnityContiner));

			this.UserName = userName;
			this.SessionUnityContainer = appUnityContiner.CreateChildContainer();
		}

		internal void SetIsInitialized(bool isInitialized)
		{
			if (!this.IsDisposing)
			{
				if (this.IsInitialized != isInitialized)
				{
					if (isInitialized)
					{
						this.InitializedUnityContainer = this.SessionUnityContainer.CreateChildContainer();
					}
					else
					{
						this.InitializedUnityContainer.Dispose();
						this.InitializedUnityContainer = null;
					}
				}
			}
		}

		/// <summary>
		/// Only types registered in one of the two containers are resolved. Anything else, or a
		/// ResolutionFailedException, yields false with a null result.
		/// </summary>
		public bool TryResolve<T>(out T result) where T : class
		{
			try
			{
				if (this.InitializedUnityContainer != null && this.InitializedUnityContainer.IsRegistered<T>())
				{
					result = this.InitializedUnityContainer.Resolve<T>();
					return true;
				}

				if (this.SessionUnityContainer != null && this.SessionUnityContainer.IsRegistered<T>())
				{
					result = this.SessionUnityContainer.Resolve<T>();
					return true;
				}

				result = default(T);
				return false;
			}
			catch (ResolutionFailedException)
			{
				result = default(T);
				return false;
			}
		}

		/// <summary>
		/// Unlike TryResolve, this skips the registration check and lets container exceptions
		/// through.
		/// </summary>
		public object Resolve(Type type)
		{
			if (this.InitializedUnityContainer != null)
				return this.InitializedUnityContainer.Resolve(type);

			return this.SessionUnityContainer.Resolve(type);
		}

		public object BuildUp(object obj)
		{
			var type = obj.GetType();

			if (this.InitializedUnityContainer != null)
				return this.InitializedUnityContainer.BuildUp(type, obj);

			return this.SessionUnityContainer.BuildUp(type, obj);
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// IsDisposing is set first, so a repeated Dispose, including one from a Disposed handler,
		/// finds it already true and does nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing && !this.IsDisposing)
			{
				this.IsDisposing = true;

				if (this.InitializedUnityContainer != null)
				{
					this.InitializedUnityContainer.Dispose();
					this.InitializedUnityContainer = null;
				}

				if (this.SessionUnityContainer != null)
				{
					this.SessionUnityContainer.Dispose();
					this.SessionUnityContainer = null;
				}

				var handler = this.Disposed;
				if (handler != null)
					handler(this, EventArgs.Empty);
			}
		}

		~Session()
		{
			this.Dispose(false);
		}
	}
}
