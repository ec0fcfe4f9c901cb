// Example program for Pelmemex.VelnoRia.DataModel: opens a chip run (.bml) and prints what it
// holds - run details, chip, dyes, protocol, the sample of each sample inlet and the assays of
// each assay inlet.
//   ChipRunInfo <ChipRun.bml>
using System;
using Pelmemex.VelnoRia.DataModel;

namespace ChipRunInfo
{
    /// <summary>
    /// Prints a chip run's details to the console. It exits with 1 for a wrong argument count, 2
    /// when ChipRun.Open gives null, and 0 otherwise.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("Usage: ChipRunInfo <ChipRun.bml>");
                return 1;
            }
            ChipRun run = ChipRun.Open(args[0]);
            if (run == null)
            {
                Console.WriteLine("Cannot open chip run " + args[0]);
                return 2;
            }

            Console.WriteLine("Chip run:     " + run.Name + " (barcode " + run.Barcode + ")");
            Console.WriteLine("Description:  " + run.Description);
            Console.WriteLine("Application:  " + ChipRun.GetApplicationTypeName(run.ApplicationType) + (run.IsCombinedChipRun() ? " (combined run)" : ""));
            Console.WriteLine("System:       " + run.SystemID + ", started " + run.StartTime + ", ended " + run.EndTime);
            // Chip details need chipDefinition. Without it, only the run-level lines are printed
            // and the program stops before the inlet lists.
            if (run.chipDefinition != null)
                Console.WriteLine("Chip:         " + run.chipDefinition.Type + ", " + run.chipDefinition.sampleContainer.iNumberOfWells +
                    " sample inlets x " + run.chipDefinition.reagentContainer.iNumberOfWells + " assay inlets");
            if (run.PassiveReferenceDye != null)
                Console.WriteLine("Reference:    " + run.PassiveReferenceDye.Name);
            // A null result leaves the probe line out.
            string[] probes = run.GetProbeTypeNames();
            if (probes != null)
                Console.WriteLine("Probe types:  " + string.Join(", ", probes));
            if (run.ModelProtocol != null)
                Console.WriteLine("Protocol:     " + run.ModelProtocol.Name + " (" + run.ModelProtocol.Segments.Count + " segments)");
            // A missing image list counts as 0 images.
            Console.WriteLine("Images:       " + (run.ImageDataArrayList == null ? 0 : run.ImageDataArrayList.Count));

            if (run.chipDefinition == null)
                return 0;
            if (run.GetSampleContainter() != null)
            {
                Console.WriteLine();
                Console.WriteLine("Samples (" + run.GetSampleContainter().Name + "):");
                // Inlets are numbered from 1 up to the container's well count, for example 1 to 48
                // for 48 wells. Inlets without a sample print nothing.
                for (int i = 1; i <= run.chipDefinition.sampleContainer.iNumberOfWells; i++)
                {
                    Sample s = run.GetSampleByInlet(i);
                    // The inlet number is right-aligned in 3 characters and the name is padded to
                    // 20 and the type to 10, so the columns line up.
                    if (s != null)
                        Console.WriteLine(string.Format("  {0,3}  {1,-20} {2,-10} {3}", i, s.Name, s.GetTypeName(), s.GetRelativeConcentration()));
                }
            }
            if (run.GetReagentContainter() != null)
            {
                Console.WriteLine();
                Console.WriteLine("Assays (" + run.GetReagentContainter().Name + "):");
                for (int i = 1; i <= run.chipDefinition.reagentContainer.iNumberOfWells; i++)
                {
                    ReagentMix mix = run.GetReagentMixByInlet(i);
                    // Inlets with no mix or no reagent array are skipped.
                    if (mix == null || mix.ReagentArray == null)
                        continue;
                    string line = string.Format("  {0,3}  {1}", i, mix.Name);
                    // Each non-null reagent adds one bracketed entry to the same line, so inlet 12
                    // with two reagents gives one line with two entries.
                    foreach (Reagent r in mix.ReagentArray)
                        if (r != null)
                            line += string.Format(" [{0}: {1} {2}]", r.GetProbeTypeName(), r.Name, r.GetTypeName());
                    Console.WriteLine(line);
                }
            }
            return 0;
        }
    }
}
