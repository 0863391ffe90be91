using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using WelriVio.Localization;
using WelriVio.Utility;

namespace WelriVio.Database
{
	/// <summary>
	///   Abstract implementation of <see cref="IMapEnumeration"/>.
	/// </summary>
	public abstract class MappingSource : IMapEnumeration
	{
		/// <summary>
		/// Per-type caches, filled on first request through GetOrAdd and reused afterwards.
		/// </summary>
		private LockedDictionary<Type, IMetaModel> m_models;
		private LockedDictionary<Type, IMetaEnumeration> m_enums;

		public abstract ISystemData SystemData { get; }

		/// <summary>
		///   Initializes a new instance of the <see cref="MappingSource"/> class.
		/// </summary>
		protected MappingSource()
		{
			m_models = new LockedDictionary<Type, IMetaModel>();
			m_enums = new LockedDictionary<Type, IMetaEnumeration>();
		}

		/// <summary>
		///   Gets an <see cref="IMetaModel"/> instance describing the database mapping for the specified data context type.
		/// </summary>
		/// <param name="dataContextType">The data context type of interest.</param>
		/// <returns>Returns the <see cref="IMetaModel"/> instance for the specified data context type.  If the type is not known then null is returned.</returns>
		public IMetaModel GetModel(Type dataContextType)
		{
			return m_models.GetOrAdd(dataContextType, CreateModel);
		}

		/// <summary>
		///   Gets an <see cref="IMetaEnumeration"/> for the specified enumeration type.
		/// </summary>
		/// <param name="enumType">The enumeration type of interest.</param>
		/// <returns>Returns an <see cref="IMetaEnumeration"/> describing the specified enumeration and its values.  If the type is not known then null is returned.</returns>
		public IMetaEnumeration GetEnumeration(Type enumType)
		{
			// UpdateEnumeration may replace this entry, so a caller holding an earlier result
			// keeps the values from before the merge.
			return m_enums.GetOrAdd(enumType, CreateEnumeration);
		}

		/// <summary>
		///   Updates an entry in the local enumeration dictionary to resolve localization issues.
		/// </summary>
		/// <remarks>
		///   In cases where the enumeration value names are localized this allows the display values to be updated to their localized value.
		/// </remarks>
		/// <param name="enumType">The type of the enum to be updated.</param>
		/// <param name="serverEnumeration">The enumeration to be used to update the DisplayName values of the existing enumeration.</param>
		/// <returns>The new <see cref="MetaEnumeration"/>.</returns>
		protected IMetaEnumeration UpdateEnumeration(Type enumType, IMetaEnumeration serverEnumeration)
		{
			// if the server enumeration is null just return the existing one.
			if (serverEnumeration == null)
			{
				return GetEnumeration(enumType);
			}

			// replace the old enumeration with a new one that has the caption changes from the webserver.
			return m_enums.AddOrUpdate(
				enumType,
				_ =>
				{
					// if the local enumeration is not known the enum type probably doesn't exist.
					IMetaEnumeration localEnumeration = CreateEnumeration(_);

					// Add path: nothing is cached for enumType yet, so the local enumeration is
					// built fresh before merging.
					if (localEnumeration != null)
					{
						// use the local enum's values as the basis for the new enumeration.
						return MetaEnumeration.Create(localEnumeration, serverEnumeration);
					}

					return null;
				},
				(et, localEnum) =>
				{
					// if the local enumeration is not known the enum type probably doesn't exist.
					if (localEnum != null)
					{
						// use the local enum's values as the basis for the new enumeration.
						return MetaEnumeration.Create(localEnum, serverEnumeration);
					}

					// Update path merges into whatever is cached, which may be an earlier merge.
					// Values appended then are now found by their server value, so they keep their
					// local numbers across repeated updates; any the server no longer sends become
					// client-only.
					return null;
				});
		}

		/// <summary>
		///   When implemented associates a data context type with a model.
		/// </summary>
		/// <param name="dataContextType">The data context type for which a model is required.</param>
		/// <returns>The IMetaModel instance describing the data context, or null if the type is not known to the mapping.</returns>
		protected abstract IMetaModel CreateModel(Type dataContextType);

		/// <summary>
		///   When implemented creates an enumeration meta data object for the specified enumeration type.
		/// </summary>
		/// <param name="enumType">The <see cref="Type"/> of the enumeration.</param>
		/// <returns>The IMetaEnumeration instance for the enumeration, or null if the type is not known to the mapping.</returns>
		protected abstract IMetaEnumeration CreateEnumeration(Type enumType);
	}
}
