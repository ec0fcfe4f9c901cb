/*
 * A simulated loader that overrides the base module's Try hooks with sleeps and field updates
 * instead of hardware calls. When an ISimulationHelper is supplied, load and raise ask an operator
 * to pick an outcome and throw the matching exception. The base wrappers then turn that exception
 * into the usual LoadError or MajorError handling.
 */
using System;
using FirmwareInterface;
using Gen2Core;
using Gen2Instrument;

namespace Gen2Instrument
{
    public class Gen2LoaderModuleSimulation : Gen2LoaderModuleBase
    {
        private ISimulationHelper helper;
        public ISimulationHelper Helper
        {
            get { return helper; }
            set { helper = value; }
        }

        public Gen2LoaderModuleSimulation(ISimulationHelper helper)
        {
            this.helper = helper;
        }

        public override void TryBoot(BootModuleActivity activity)
        {
            // i takes the values 0, 3, …, 99, which is 34 steps of 200 ms, or about 6.8 s. The
            // last value is 99, so progress is set to 100 explicitly afterwards.
            for (int i = 0; i <= 100; i+=3 )
            {
                System.Threading.Thread.Sleep(200);
                activity.Progress = i;
            }
            activity.Progress = 100;
            activity.Title = "Tray Initialized";
        }

        public override bool? TryVerifyCarrierOrientation()
        {
            return true;
        }
        public override bool? TryVerifyCarrierPresence()
        {
            return true;
        }

        public override void TryRetract()
        {
            // Only the eject flag changes. Reporting Loaded is left to the base Retract wrapper.
            isFullyEjected = false;
            System.Threading.Thread.Sleep(2000);
        }

        public override void TryLoad(bool skipVacuum = false, bool skipOrientation = false, bool skipInterface = false, bool keepDoorOpen = false)
        {
            // Without a helper, every load succeeds after a 2 s pause. The barcode is left as it
            // is.
            if (helper == null)
            {
                isLoaded = true;
                isFullyEjected = false;
                System.Threading.Thread.Sleep(2000);
                return;
            }

            // The answer is an index into this list. Indexes 1 to 5 throw LoaderException
            // subclasses, which lead to code 40 and Unknown in Load; index 6 leads to code 41 and
            // MajorError.
            int? answer = helper.AskMultipleChoiceQuestion(new string[] { "Normal load", "Wrong orientation", "Chip missing", "Tray timeout", "Missing barcode", "Bad vacuum", "other exception" }, true);

            // A null answer is a delayed successful load. Unlike index 0, it does not fill in a
            // missing barcode.
            if (answer == null)
            {
                System.Threading.Thread.Sleep(2000);
                isLoaded = true;
                isFullyEjected = false;
                carrierLoadState = CarrierLoadStates.CorrectOrientation;
            }
            else if (answer.Value == 0)
            {
                isLoaded = true;
                isFullyEjected = false;
                // The barcode falls back to DefaultBarcode only when none is set. An earlier
                // TryEject clears it, so each new load after an eject gets the default.
                if (lastBarcode == null)
                    lastBarcode = defaultBarcode;
                carrierLoadState = CarrierLoadStates.CorrectOrientation;
            }
            else if (answer.Value == 1)
            {
                // Wrong orientation and bad vacuum leave isFullyEjected as it was. The other
                // failure choices clear it.
                isLoaded = false;
                carrierLoadState = CarrierLoadStates.WrongOrientation;
                throw new CarrierOrientationLoadException();
            }
            else if (answer.Value == 2)
            {
                isLoaded = false;
                isFullyEjected = false;
                carrierLoadState = CarrierLoadStates.Off;
                throw new CarrierPresenceLoadException();
            }
            else if (answer.Value == 3)
            {
                isLoaded = false;
                isFullyEjected = false;
                carrierLoadState = CarrierLoadStates.CorrectOrientation;
                throw new LoadShuttleException();
            }
            else if (answer.Value == 4)
            {
                isLoaded = false;
                isFullyEjected = false;
                carrierLoadState = CarrierLoadStates.CorrectOrientation;
                throw new MissingBarcodeLoadException();
            }
            else if (answer.Value == 5)
            {
                isLoaded = false;
                carrierLoadState = CarrierLoadStates.Off;
                throw new CarrierVacuumLoadException();
            }
            else if (answer.Value == 6)
            {
                // An index outside 0 to 6 matches no branch and returns normally. Load then
                // reports success with the fields unchanged.
                throw new System.IO.FileNotFoundException();
            }
        }

        public override void TrySetClampPressure(double chipCarrierClampPressure)
        { }

        public override void TryEject(bool withInterfacePlate = true)
        {
            // Clearing lastBarcode is what lets the next normal load pick up DefaultBarcode again.
            System.Threading.Thread.Sleep(2000);
            isLoaded = false;
            isFullyEjected = true;
            lastBarcode = null;
        }

        public override void TryLoadDown()
        {
            System.Threading.Thread.Sleep(2000);
            isFullyEjected = false;
            isLoaded = true;
        }

        /// <summary>
        /// Raise succeeds without a helper, on a null answer or on index 0. Any other index throws
        /// a non-LoaderException, which Raise handles as a major error with code 37.
        /// </summary>
        public override bool TryRaise()
        {
            if (helper == null)
                return true;

            int? answer = helper.AskMultipleChoiceQuestion(new string[] { "Normal raise", "other exception" }, false);

            if (answer == null)
                return true;
            else if (answer.Value == 0)
                return true;

            throw new System.IO.FileNotFoundException();
        }
    }
}
