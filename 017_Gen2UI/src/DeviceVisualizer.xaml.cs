/*
 * Gives a WPF user control two pairs of bindable inputs, Device with States and RealDevice with
 * RealStates. For each pair it derives a PneumaticDeviceState by looking the device up in the
 * collection's States map. A change to any of the four inputs runs the single static callback,
 * which recomputes both outputs. Both outputs are therefore current whichever input changed last
 * and in whatever order bindings arrive. The two output properties have no change callback, so
 * setting them starts nothing.
 */
using Gen2Instrument;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using System.Windows;
using System.Windows.Controls;

namespace Gen2UI
{
	/// <summary>
	/// Interaction logic for DeviceVisualizer.xaml
	/// </summary>
	public partial class DeviceVisualizer : UserControl
	{
		/// <summary>
		/// Only a PneumaticDevice can produce a state; any other IDeviceVisualizing leaves
		/// DeviceState null.
		/// </summary>
		public IDeviceVisualizing Device
		{
			get { return (IDeviceVisualizing)GetValue(DeviceProperty); }
			set { SetValue(DeviceProperty, value); }
		}

		public DeviceVisualizerStates States
		{
			get { return (DeviceVisualizerStates)GetValue(StatesProperty); }
			set { SetValue(StatesProperty, value); }
		}

		public IDeviceVisualizing RealDevice
		{
			get { return (IDeviceVisualizing)GetValue(RealDeviceProperty); }
			set { SetValue(RealDeviceProperty, value); }
		}

		public DeviceVisualizerStates RealStates
		{
			get { return (DeviceVisualizerStates)GetValue(RealStatesProperty); }
			set { SetValue(RealStatesProperty, value); }
		}

		public PneumaticDeviceState DeviceState
		{
			get { return (PneumaticDeviceState)GetValue(DeviceStateProperty); }
			set { SetValue(DeviceStateProperty, value); }
		}

		public PneumaticDeviceState RealDeviceState
		{
			get { return (PneumaticDeviceState)GetValue(RealDeviceStateProperty); }
			set { SetValue(RealDeviceStateProperty, value); }
		}

		public static readonly DependencyProperty DeviceProperty = DependencyProperty.Register(
			"Device",
			typeof(IDeviceVisualizing),
			typeof(DeviceVisualizer),
			new UIPropertyMetadata(
				null,
				new PropertyChangedCallback(OnPropertyChanged)));

		public static readonly DependencyProperty StatesProperty = DependencyProperty.Register(
			"States",
			typeof(DeviceVisualizerStates),
			typeof(DeviceVisualizer),
			new UIPropertyMetadata(
				null,
				new PropertyChangedCallback(OnPropertyChanged)));

		public static readonly DependencyProperty RealDeviceProperty = DependencyProperty.Register(
			"RealDevice",
			typeof(IDeviceVisualizing),
			typeof(DeviceVisualizer), new UIPropertyMetadata(null, new PropertyChangedCallback(OnPropertyChanged)));

		public static readonly DependencyProperty RealStatesProperty = DependencyProperty.Register(
			"RealStates", typeof(DeviceVisualizerStates), typeof(DeviceVisualizer), new UIPropertyMetadata(null, new PropertyChangedCallback(OnPropertyChanged)));

		/// <summary>
		/// A value written straight into DeviceState is replaced the next time any of the four
		/// inputs changes.
		/// </summary>
		public static readonly DependencyProperty DeviceStateProperty = DependencyProperty.Register(
			"DeviceState",
			typeof(PneumaticDeviceState),
			typeof(DeviceVisualizer),
			new UIPropertyMetadata(null, null));

		/// <summary>
		/// RealDeviceState is written by OnPropertyChanged from RealDevice and RealStates.
		/// </summary>
		public static readonly DependencyProperty RealDeviceStateProperty = DependencyProperty.Register(
			"RealDeviceState",
			typeof(PneumaticDeviceState),
			typeof(DeviceVisualizer),
			new UIPropertyMetadata(null, null));

		/// <summary>
		/// Recomputes DeviceState from Device and States, and RealDeviceState from RealDevice
		/// and RealStates. It is shared by all four input properties.
		/// </summary>
		public static void OnPropertyChanged(DependencyObject src, DependencyPropertyChangedEventArgs args)
		{
			// The callback is registered only on this type, so src is normally the control itself;
			// any other object is ignored.
			if (src is DeviceVisualizer)
			{
				DeviceVisualizer d = src as DeviceVisualizer;
				PneumaticDeviceState realVal;
				// Every missing link or wrong type yields null rather than throwing. For example,
				// RealDevice set before RealStates gives null, and the value is filled once
				// RealStates arrives.
				if (d.RealDevice is PneumaticDevice && d.RealStates != null && d.RealStates.States != null
					&& d.RealStates.States.TryGetValue(d.RealDevice as PneumaticDevice, out realVal))
					d.RealDeviceState = realVal;
				else
					d.RealDeviceState = null;
				// The real pair is already updated above this early return, so a missing Device
				// never leaves RealDeviceState stale.
				if (d.Device == null || d.States == null || d.States.States == null || !(d.Device is PneumaticDevice))
				{
					d.DeviceState = null;
					return;
				}
				PneumaticDeviceState val;
				// A device that is absent from the States map yields null, the same as having no
				// map.
				if (d.States.States.TryGetValue(d.Device as PneumaticDevice, out val))
				{
					d.DeviceState = val;
					return;
				}
				else
				{
					d.DeviceState = null;
					return;
				}
			}
		}

		public DeviceVisualizer()
		{
			InitializeComponent();
		}
	}
}
