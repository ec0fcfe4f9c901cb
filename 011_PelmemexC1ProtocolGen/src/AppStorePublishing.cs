using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Ionic.Zip;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.IO;

namespace Pelmemex.C1.ProtocolGen
{
    /// <summary>
    /// Gets the validation status of a protocol version and helps to prepare it for
    /// app store publication
    /// </summary>
    public class AppStorePublishing
    {
        protected C1ProtocolVersion version;
        protected ControllerProject protocolController;

        /// <summary>
        /// An array of validation errrors describing why a 
        /// protocol cannot be published
        /// </summary>
        public string[] ValidationErrors { get { return errors.ToArray(); } }

        protected List<string> errors = new List<string>();

        /// <summary>
        /// Create a app store publishing validation class
        /// </summary>
        /// <param name="version"></param>
        public AppStorePublishing(ControllerProject protocolController, C1ProtocolVersion version)
        {
            this.protocolController = protocolController;
            this.version = version;

            // Validation runs once, here; ValidationErrors reflects the version as it was at
            // construction and does not see later changes.
            ValidateVersion();
        }

        /// <summary>
        /// Perform all validation steps and determine the validation status of
        /// the associated protocol version.
        /// </summary>
        private void ValidateVersion()
        {
            // Start from an empty list so the errors come only from this run.
            errors = new List<string>();

            // first must be in completed state
            if (!version.IsCompletedState)
            {
                errors.Add("A version must be completed to be submitted for publication");
                // An incomplete version reports only this one error; submission data and design
                // rules are not checked.
                return;
            }

            // app store submission data must be defined and complete
            if (version.AppStoreSubmissionData == null || !version.AppStoreSubmissionData.IsCompleteForSumbission())
            {
                errors.Add("All required submission data has not yet beed defined. Use the Review Summary button to define this required data.");
            }

            // get protocol design rules
            var drc = new DesignRulesChecker(protocolController.ActiveVersion.ChipDefinition, true);
            // These two step rules are switched on explicitly for publication, whatever state the
            // checker would otherwise give them.
            drc.SetRuleCheckState(DesignRulesChecker.DesignRuleIdents.STEP_MIXDEFINITIONSCOMPLETE, true);
            drc.SetRuleCheckState(DesignRulesChecker.DesignRuleIdents.STEP_MIXVOLUMEINSUFFICIENT, true);
            drc.DesignRuleCheck(protocolController.ActiveVersion);
            if (drc.Errors.Count() > 0)
            {
                errors.AddRange(drc.Errors);
            }
        }

        /// <summary>
        /// Requires version.AppStoreSubmissionData to be non-null, as it is used directly below.
        /// The zip holds protocolsummary.json, an Attachments folder and the .c1p protocol file.
        /// </summary>
        public void PrepareSubmission(string filename)
        {
            // Work on a copy so attachment paths and script data can be rewritten without altering
            // the version's own submission data.
            var appstoreDataCopy = new C1ProtocolVersionSubmissionData(version.AppStoreSubmissionData);

            // create temporary folder for all the attachments
            var tmppath = ControllerSystem.GetApplicationRandomTempPath();
            var attachmentspath = version.AppStoreSubmissionData.AttachementPath(tmppath);
            Directory.CreateDirectory(tmppath);
            Directory.CreateDirectory(attachmentspath);
            var newattachments = new List<C1ProtocolVersionSubmissionData.FileAttachment>();

            // copy all attachements to the folder
            foreach (var attach in appstoreDataCopy.FileAttachments)
            {
                // Files are copied without overwrite, so two attachments with the same file name
                // from different folders throw here. Any failure aborts the submission and leaves
                // the temp folder behind.
                try
                {
                    // preserve the original attachement for later reference
                    newattachments.Add(new C1ProtocolVersionSubmissionData.FileAttachment(attach.Name, Path.Combine("Attachments", Path.GetFileName(attach.Path))));

                    // copy the file to the new temporary location
                    File.Copy(attach.Path, Path.Combine(attachmentspath, Path.GetFileName(attach.Path)));

                }
                catch (Exception e)
                {
                    // The original exception type is lost; only its message is kept, together with
                    // the attachment path.
                    throw new Exception(string.Format("The following attachment failed to copy to the temporary zip folder.\n{0}\n{1}", attach.Path, e.Message));
                }
            }

            // create summary steps list
            appstoreDataCopy.ScriptDatas = new List<C1ProtocolVersionSubmissionData.ScriptData>();
            foreach (C1ProtocolScript script in version.Scripts)
            {
                // Hidden scripts are left out of the summary entirely, steps included.
                if (!script.Hidden)
                {
                    var sd = new C1ProtocolVersionSubmissionData.ScriptData();
                    sd.Name = script.Name;
                    sd.Description = script.Description;
                    sd.Instructions = script.SpecialInstructions;
                    appstoreDataCopy.ScriptDatas.Add(sd);

                    foreach (C1ProtocolScriptStep step in script.Steps)
                    {
                        var s = new C1ProtocolVersionSubmissionData.StepData();
                        s.IncubationTime = step.Incubation.GetIncubationDuration(); 
                        s.StepType = step.StepType.ToString();
                        s.Name = step.Name;
                        if (step.Reagent != null)
                        {
                            // Hex RGB, e.g. R=255, G=128, B=0 gives "#FF8000". Steps without a
                            // reagent leave Color unset.
                            s.Color = string.Format("#{0}{1}{2}", step.Reagent.DisplayColor.R.ToString("X2"), step.Reagent.DisplayColor.G.ToString("X2"), step.Reagent.DisplayColor.B.ToString("X2"));
                        }
                        sd.StepDatas.Add(s);
                    }
                }
            }

            // Serialize appstore submission data to json
            {
                // Written before FileAttachments is replaced below, so the json keeps the source
                // attachment paths. The .c1p gets the relative "Attachments\name" ones.
                string json = JsonConvert.SerializeObject(appstoreDataCopy, Formatting.Indented);
                File.WriteAllText(Path.Combine(tmppath, "protocolsummary.json"), json, Encoding.UTF8);
                
                // create a new protocol container file
                C1ProtocolProject protocolProject = new C1ProtocolProject();

                // create a new version
                C1ProtocolVersion versionCopy = new C1ProtocolVersion(version);
                // The same object as appstoreDataCopy, so the next line also changes
                // appstoreDataCopy's attachments.
                versionCopy.AppStoreSubmissionData = appstoreDataCopy; // this needs to rewrite the subdata from above
                versionCopy.AppStoreSubmissionData.FileAttachments = newattachments; // we then want to override the file attachments so that they reference our copied files and not the source
                // Only the copy is marked Released and dated; the source version's state is
                // unchanged.
                versionCopy.PublishedDate = DateTime.Now;
                versionCopy.VersionState = C1ProtocolVersion.VersionStates.Released;
                versionCopy.Name = appstoreDataCopy.Name;
                versionCopy.Lab = appstoreDataCopy.Lab;
                versionCopy.Institution = appstoreDataCopy.Institution;
                versionCopy.Author = appstoreDataCopy.Authors;

                // add the version
                protocolProject.AddVersion(versionCopy);

                version.ChipDefinition = version.ChipDefinition;

                // find the file, serialize to disk
                var fullpath = Path.Combine(tmppath, string.Format("{0} Protocol Submission.c1p", versionCopy.FileSafeVersionName));

                // BinaryFormatter requires every type reachable from protocolProject to be
                // serializable.
                IFormatter formatter = new BinaryFormatter();
                Stream stream = null;
                try
                {
                    stream = new FileStream(fullpath, FileMode.Create, FileAccess.Write, FileShare.None);
                    formatter.Serialize(stream, protocolProject);
                }
                catch (SerializationException)
                {
                    throw;
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    // The stream must be closed before zipping so the .c1p is complete and not
                    // locked.
                    if (stream != null) stream.Close();
                }

                // zip it up
                using (ZipFile zip = new ZipFile())
                {
                    // Adds the temp folder's contents (summary, .c1p, Attachments) to the archive.
                    zip.AddDirectory(tmppath);
                    zip.Save(filename);
                }

                // cleanup temp files if they exist
                try
                {
                    // The zip is already saved, so a failed cleanup only leaves temp files behind.
                    Directory.Delete(tmppath, true);
                }
                catch
                {
                    // not too worried at this point
                }
            }
        }
    }
}
