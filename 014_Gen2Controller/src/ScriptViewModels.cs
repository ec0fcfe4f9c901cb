using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Gen2Core;
using Ionic.Zip;


#if VERIFY_TIMING_INTERVAL
using NotificationTask = System.Threading.Tasks.Task<int>;
#else
using NotificationTask = Gen2Core.FakeTask<int>;
#endif

namespace Gen2Controller
{
    /// <summary>
    /// Represents a tag that will be used to categorize scripts
    /// </summary>
    public class ScriptTagInfo
    {
        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        

        private Gen2Core.IObservableCollectionEx<ScriptInformation> scripts = new Gen2Core.ObservableCollectionEx<ScriptInformation>();
        /// <summary>
        /// Scripts under this category
        /// </summary>
        public IObservableCollectionEx<ScriptInformation> Scripts
        {
            get { return scripts; }
            set { scripts = value; }
        }
    }
    
    /// <summary>
    /// Represents a tag that will be used to categorize projects
    /// </summary>
    public class ProjectTagInfo
    {
        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private Gen2Core.IObservableCollectionEx<ProjectInfo> projects = new Gen2Core.ObservableCollectionEx<ProjectInfo>();
        /// <summary>
        /// Projects under this category
        /// </summary>
        public IObservableCollectionEx<ProjectInfo> Projects
        {
            get { return projects; }
            set { projects = value; }
        }
    }

    /// <summary>
    /// Represents a project
    /// </summary>
    /// <remarks>
    /// A project is a set of scripts
    /// </remarks>
    public class ProjectInfo
    {
        private string name;
       
        private string fileName;

        private string content;

        private Exception projectException;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        /// <summary>
        /// Return abstracted project description
        /// </summary>
        /// <returns>abstracted project description</returns>
        public String Description
        {
            get
            {
                if (this.IsValid)
                {
                    return string.Format(@"Total {0} scripts", this.scripts.Count);
                }
                else
                {
                    return string.Format("Invalid project:\n{0}", this.projectException.Message);
                }
            }
        }

        public string Content
        {
            get { return content; }
            set { content = value; }
        }

        private List<string> scriptFiles = new List<string>();
        public List<string> ScriptFiles
        {
            get { return scriptFiles; }
            set { scriptFiles = value; }
        }

        /// <summary>
        /// Validate if project is valid, error reason stored in <see cref="ProjectException"/>
        /// </summary>
        /// <param name="macAddress">The MAC address the script licenses are checked against</param>
        public void ValidProject(String macAddress)
        {

            if (!isValid && this.projectException != null)
            {
                return;
            }

            // 1. Validate if project contains zero script
            if (this.scriptFiles == null ||  this.scriptFiles.Count == 0)
            {
                this.isValid = false;
                this.projectException = new Exception("Script list is empty");
                return;
            }

            if (this.scripts == null ||  this.scripts.Count == 0)
            {
                this.isValid = false;
                this.projectException = new Exception("No script");
                return;
            }

            // 2. Validate if script is valid
            foreach (var script in this.scripts)
            {
                if (!script.IsValid)
                {
                    this.isValid = false;
                    this.projectException = new Exception(string.Format(@"Script {0} is invalid", script.Name));
                    return;
                }

                if (script.Script.Macs != null
                    && script.Script.Macs.Count != 0
                    && script.Script.Macs.FirstOrDefault(
                        s => String.Compare(macAddress, s, true) ==0)
                    == null)
                {
                    this.isValid = false;
                    this.projectException = new Exception(string.Format(@"Script {0} has no valid license", script.Name));
                    return;
                }
            }

            this.isValid = true;
        }

        private bool isValid = true;
        /// <summary>
        /// Whether or not the project is valid
        /// </summary>
        public bool IsValid
        {
            get
            {
                return this.isValid;
            }
            set
            {
                this.isValid = value;
            }
        }

        private IObservableCollectionEx<ScriptInformation> scripts = new ObservableCollectionEx<ScriptInformation>();
        /// <summary>
        /// The scripts under this project
        /// </summary>
        public IObservableCollectionEx<ScriptInformation> Scripts
        {
            get
            {
                return this.scripts;
            }
            set
            {
                this.scripts = value;
            }
        }

        /// <summary>
        /// The exception that caused the project invalid
        /// </summary>
        public Exception ProjectException
        {
            get
            {
                return this.projectException;
            }
            set
            {
                this.projectException = value;
            }
        }

    }
}
