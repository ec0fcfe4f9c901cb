/*
 * Holds the list of interface plates the controller knows about and answers lookups against it.
 * The list is built lazily on the first read of InterfacePlates, with Granicus always first and
 * four more plates added only when SwSettings allows multiple interface plates. Both lookup
 * methods read through that property, so they also trigger the build.
 */
using Gen2Core;
using Gen2Instrument;
using Gen2UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Gen2Controller
{
    public class InterfacePlateStorage
    {
        /// <summary>
        /// Always false, so only an empty list causes a rebuild.
        /// </summary>
        public bool HasChanged
        {
            get { return false; }
        }
    }

    public class InterfacePlateManager
    {
        private InterfacePlateStorage storage = null;
        private IObservableCollectionEx<InterfacePlate> interfacePlates = new ObservableCollectionEx<InterfacePlate>();
        private RuntimeContext runtime = null;

        public InterfacePlateManager(RuntimeContext context)
        {
            this.runtime = context;
        }

        public IObservableCollectionEx<InterfacePlate> InterfacePlates
        {
            get
            {
                // Loaded lazily on first read. Refresh clears the collection before rebuilding
                // it.
                if (interfacePlates.Count == 0 ||
                    (storage != null && storage.HasChanged))
                    Refresh();

                return interfacePlates;
            }
        }

        public void Refresh()
        {
            // Clearing first keeps repeated calls from duplicating plates.
            interfacePlates.Clear();
            interfacePlates.Add(new GranicusInterfacePlate());
            if (runtime.SwSettings.SupportMultipleIPs)
            {
                interfacePlates.Add(new SummitInterfacePlate());
                interfacePlates.Add(new AXMXInterfacePlate());
                interfacePlates.Add(new HXInterfacePlate());
                interfacePlates.Add(new RXInterfacePlate());
            }
        }

        public List<InterfacePlate> GetSupportedIPFromCarrier(string carrierName)
        {
            List<InterfacePlate> plates = new List<InterfacePlate>();
            // Reads through InterfacePlates, so plates are loaded on first use.
            foreach (var item in InterfacePlates)
            {
                // A carrier can be listed by several plates, so the result may hold several plates
                // or none.
                if (item.SupportedCarriers.Contains(carrierName))
                    plates.Add(item);
            }
            return plates;
        }
        public bool IsSupportedInterfacePlate(string name)
        {
            // The name match ignores case. Like GetSupportedIPFromCarrier, this loads plates on
            // first use.
            var result = InterfacePlates.FirstOrDefault(item => (0 == string.Compare(item.Name, name, true)));
            if (result == null)
                return false;

            return true;
        }
    }
}
