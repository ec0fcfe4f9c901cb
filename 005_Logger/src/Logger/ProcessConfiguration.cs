//
// ProcessConfiguration.cs
//
// A part of LogFramework
//
using System.Xml.XPath;

namespace Logger
{
    /// <summary>
    /// Callback shape taking the raising object plus a ProcessConfigurationArgs value, returning
    /// nothing.
    /// </summary>
    public delegate void ProcessConfigurationHandler( object sender, ProcessConfigurationArgs args ) ;
    /// <summary>
    /// Same shape, carrying ProcessConfigurationTagArgs instead.
    /// </summary>
    public delegate void ProcessConfigurationTagHandler( object sender, ProcessConfigurationTagArgs args ) ;
}
