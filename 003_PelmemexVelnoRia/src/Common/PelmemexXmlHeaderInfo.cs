/*
 * Holds the descriptive header fields of an XML document as public, serializable strings;
 * ThermalCompensationModels fills one from a file's Info node.
 */
using System;

namespace Pelmemex.VelnoRia.Common
{
    [Serializable()]
     public  class PelmemexXmlHeaderInfo
    {
        public string SystemID;
        public string Company;
        public string Doc_Name;
        public string Purpose;
        public string Created_Date;
        public string Created_By;
        public string Modified_Date;
        public string Modified_by;
        public string File_Type;
        public string Version;
        public string Comment;

    }
}
