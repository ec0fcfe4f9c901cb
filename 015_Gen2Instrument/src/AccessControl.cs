using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;


namespace Gen2Instrument
{
    /// <summary>
    ///   System login authentication
    ///   with user name and password checking if whether the user is within allowed domain and operation authentication
    /// </summary>
    public class AccessControl
    {
        /// <summary>
        /// Matched as a substring of the lower-cased domain, so any domain containing this text
        /// passes.
        /// </summary>
        static string domainLabel = "pelmemex.com";
        /// <summary>
        /// Shared static cache refilled by every InquerySystem call, so IsJoinedDomain and
        /// GetDomainName read whichever class was queried last.
        /// </summary>
        static List<PropertyData> PCProperties = new List<PropertyData>( );

        /// <summary>
        /// Check if the PC is joined in the allowed domain "pelmemex.com"
        /// </summary>
        /// <returns></returns>
        public static bool IsWithinAllowedDomain( )
        {
            try
            {
                // Must run first: the two checks below read the cache this call fills.
                InquerySystem( "Win32_ComputerSystem" );

                if ( IsJoinedDomain( ) )
                {
                    string domainName = GetDomainName( );
                    if ( domainName == null )
                        return false;

                    if ( domainName.ToLower( ).Contains( domainLabel ) )
                        return true;
                    else
                    {
                        return false;
                    }
                }
            }
            catch
            {
                // Rethrows unchanged; query errors reach the caller instead of yielding false.
                throw;
            }
            return false;
        }

        //check if PC is joined in a domain
        public static bool IsJoinedDomain( )
        {
            // Name match is case-sensitive and ordinal; the first matching property wins when
            // several objects were returned.
            PropertyData pData = PCProperties.FirstOrDefault( d => string.Compare( d.Name, "DomainRole" ) == 0 );
            if ( pData == null )
                return false;
            // DomainRole 0 is a standalone workstation; every other role counts as joined. The
            // cast requires the value to be a UInt16.
            if ( ( ushort )pData.Value != 0 )
                return true;
            return false;
        }

        //Get the domain
        public static string GetDomainName( )
        {
            PropertyData pData = PCProperties.FirstOrDefault( d => string.Compare( d.Name, "Domain" ) == 0 );
            if ( pData == null )
                return null;

            // The cast fails if the property holds a value of another type.
            return ( string )pData.Value;
        }

        /// <summary>
        ///  Query for the properties of the specified object
        /// </summary>
        /// <param name="queryObject"></param>
        public static void InquerySystem( string queryObject )
        {
            int index = 0;

            // Cleared before querying, so on failure the cache is left empty and the domain checks
            // return false.
            PCProperties.Clear( );
            try
            {
                //Query system for the properties of the specified object
                ManagementObjectSearcher searcher = new ManagementObjectSearcher( "SELECT * FROM " + queryObject );
                PropertyDataCollection Properties;

                foreach ( ManagementObject queryObj in searcher.Get( ) )
                {
                    index++;
                    Properties = queryObj.Properties;
                    foreach ( PropertyData pData in Properties )
                    {
                        PCProperties.Add( pData );
                    }
                }
            }
            catch ( NotImplementedException )
            {
                // Where WMI is not implemented (Mono) the cache stays empty, so the domain checks
                // answer false.
            }
            catch ( Exception e )
            {
                // Wraps the error with its full text, including the stack trace, in a general
                // Exception.
                throw new Exception( e.ToString( ) );
            }
        }
    }
}
