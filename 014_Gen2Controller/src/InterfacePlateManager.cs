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
        public bool HasChanged
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Builds the interface plate list for the current software settings and answers which plates
    /// fit a carrier name.
    /// </summary>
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
                // Loaded lazily on first read. Refresh only appends, so this depends on the
                // collection being empty whenever Refresh runs.
                if (interfacePlates.Count == 0 ||
                    (storage != null && storage.HasChanged))
                    Refresh();

                return interfacePlates;
            }
        }

        public void Refresh()
        {
            // The Granicus plate is always listed; the other four only when SupportMultipleIPs is
            // set.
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
            // Reads the field directly rather than InterfacePlates, so the result is empty until
            // plates have been loaded.
            foreach (var item in interfacePlates)
            {
                if (item.SupportedCarriers.Contains(carrierName))
                    plates.Add(item);
            }
            return plates;
        }
        public bool IsSupportedInterfacePlate(string name)
        {
            // The name match ignores case. Like GetSupportedIPFromCarrier, this is false until
            // plates have been loaded.
            var result = interfacePlates.FirstOrDefault(item => (0 == string.Compare(item.Name, name, true)));
            if (result == null)
                return false;

            return true;
        }
    }
}
