/*
 * Shape of address-form data: the task address, an observable list of customer contact addresses,
 * and an event carrying location arguments.
 */
using System;
using System.Collections.ObjectModel;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Events.Events;

namespace Weltador.Mobile.MWorkOrder.Core.Interfaces
{
	public interface IAddressFormData
	{
		JtTaskAddressRow Address { get; set; }
		ObservableCollection<CustomerInfoAddressRow> ContactAddresses { get; set; }
		event EventHandler<LocationEventArgs> AddressActivated;
	}
}
