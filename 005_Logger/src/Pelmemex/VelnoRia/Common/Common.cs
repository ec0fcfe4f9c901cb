/*
 * Declares shared enums, two field-only structs and a one-property interface, none with methods or
 * behavior of their own. Most enums take implicit values from 0 in declaration order. STATE_NAME
 * alone assigns explicit numbers: it groups states mostly in blocks of a hundred per commented
 * group and places most error states 90000 above their counterparts. The first six enums and the
 * filter struct are marked [Serializable].
 */
using System;

namespace Pelmemex.VelnoRia.Common
{
  /// <summary>
  /// XML element/attributes are predefined here. 
  /// </summary>
  [Serializable]
  public enum PELMEMEX_XML_ELEMENTS
  {
    /// <summary>
    /// Members without explicit values are numbered from 0 in declaration order, so Info is 0 and
    /// Monitor is 6; inserting or reordering members shifts any stored or cast value.
    /// </summary>
    Info,
    Simulation,
    AutoFocus,
    Instruments,
    Image,
    Focus_Wavelength_Offsets,
    Monitor
  };

  /// <summary>
  /// XML element/attributes are predefined here. 
  /// </summary>
  [Serializable]
  public enum PELMEMEX_XML_ATTRIBUTES
  {
    /// <summary>
    /// Fourteen members, numbered 0 to 13; Enum.ToString gives the member name with underscores
    /// kept, such as Doc_Name.
    /// </summary>
    SystemID,
    Company,
    Doc_Name,
    Purpose,
    Created_Date,
    Created_By,
    Modified_Date,
    Modified_By,
    File_Type,
    Version,
    Comment,
    SimulationON,
    AutoFocusON,
    UseGridAlgorithm
  };

  /// <summary>
  /// Enum for Simulation Mode.
  /// </summary>
  [Serializable]
  public enum eSimulationMode
  {
    /// <summary>
    /// Simulation_Off is 0, so a default or unset value means off.
    /// </summary>
    Simulation_Off,
    Simulation_On
  };

  /// <summary>
  /// Enum for TabPage Actions.
  /// </summary>
  [Serializable]
  public enum eTabPageAction
  {
    /// <summary>
    /// NEXT is 0 and therefore the default; BEGIN comes last, at 3.
    /// </summary>
    NEXT,
    BACK,
    CANCEL,
    BEGIN
  };

  /// <summary>
  /// Enum for Tabpage Names.
  /// </summary>
  [Serializable]
  public enum eAppTabPages
  {
    /// <summary>
    /// Numbered 0 to 4 in declaration order, so tabPage_Project is the default.
    /// </summary>
    tabPage_Project,
    tabPage_ChipLoading,
    tabPage_Protocol,
    tabPage_ChipRun,
    tabPage_Application
  };

  /// <summary>
  /// Enum for User Controls in Wizard Containers
  /// </summary>
  [Serializable]
  public enum eAppUserControlsContainer
  {
    RunWizardTabControl,
    RunWizardPanel
  }


  [Serializable]
  public struct FilterTypeParameters
  {
    /// <summary>
    /// A struct of public fields, so it is copied on assignment, and a default instance has null
    /// strings, zero numbers and UserSelectable false.
    /// </summary>
    public string Name;
    public string Alias;
    public int Position;
    public int IOCode;
    public double Wavelength;
    public double Bandwidth;
    public double Attenuation;
    public bool UserSelectable;
  }

  public enum eErrorMsg
  {
    /// <summary>
    /// As the only member, it is 0 and the default value.
    /// </summary>
    Cancelled_By_The_User
  }

  public interface IParameterStore
  {
    /// <summary>
    /// Implementers expose a ParameterCollection that callers can both read and replace.
    /// </summary>
    ParameterCollection Params { get; set;}
  }

  /// <summary>
  /// common enumeration - many component shared enumeration
  /// </summary>
  public enum eApproximationMethod
  {
    /// <summary>
    /// Linear is 0, so it is the default.
    /// </summary>
    Linear,
    NearestNeighbor
  };

  /// <summary>
  /// STATE : Enums of State transitions for each of the classes.
  /// </summary>
  public enum STATE_NAME
  {
    /// <summary>
    /// Zero is the default of STATE_NAME, so an unset state reads as SM_UNKNOWN; SM_ERROR uses -1,
    /// outside every block.
    /// </summary>
    SM_UNKNOWN                                      =  0 ,    
    /// <summary>
    /// The generic states sit at 1000 to 1003, below the grouped states that start at 2001; no two
    /// members share a value, so casting an int back yields a single name.
    /// </summary>
    SM_INIT                                         =  1000 ,
    SM_ERROR                                        =  -1 ,   
    SM_STATE1                                       =  1001 ,
    SM_STATE2                                       =  1002 ,
    SM_STATE3                                       =  1003 ,

    // Lamp
    SM_LAMP_OFF                                     =  2001 ,
    SM_LAMP_WARMUP                                  =  2002 ,
    SM_LAMP_READY                                   =  2003 ,
    /// <summary>
    /// 92000 matches no state value; elsewhere, apart from SM_ERROR, each error member equals its
    /// state plus 90000, as with SM_Z_SET_POSITION 2302 and SM_Z_SET_POSITION_ERROR 92302.
    /// </summary>
    SM_LAMP_ERROR                                   =  92000 ,

    // ThermoCycler
      SM_TC_DEFAULT_TEMPERATURE              = 2101,
      SM_TC_SET_TEMPERATURE                  = 2102,
      SM_TC_SET_RAMP_RATE                    = 2103,
      SM_TC_HOLD_TEMPERATURE                 = 2104,
      SM_TC_DEFAULT_TEMPERATURE_ERROR  = 92101,
      SM_TC_SET_TEMPERATURE_ERROR        = 92102,
      SM_TC_SET_RAMP_RATE_ERROR          = 92103,
      SM_TC_HOLD_TEMPERATURE_ERROR     = 92104,
      
      /// <summary>
      /// Values jump from 2104 to 2151, opening a second block in the 2100 range, and its errors
      /// keep the plus-90000 rule.
      /// </summary>
      SM_TC_TEMPERATURE_UPDATE             = 2151,
      SM_TC_TEMPERATURE_READOUT            = 2152,
      SM_TC_TEMPERATURE_UPDATE_ERROR  = 92151,
      SM_TC_TEMPERATURE_READOUT_ERROR= 92152,

    // BarCode
      SM_BARCODE_READ_ENABLE                 = 2201,
      SM_BARCODE_READ_DISABLE                = 2202,
      SM_BARCODE_SEND_READ_STRING            = 2203,
      SM_BARCODE_READ_ENABLE_ERROR     = 92201,
      SM_BARCODE_READ_DISABLE_ERROR    = 92202,
      SM_BARCODE_SEND_READ_STRING_ERROR= 92203,

    // Z-Axis
    SM_Z_DEFAULT_POSITION                           =  2301 ,
    SM_Z_SET_POSITION                               =  2302 ,
    SM_Z_IN_POSITION                                =  2303 ,
    SM_Z_DEFAULT_POSITION_ERROR                     =  92301 ,
    SM_Z_SET_POSITION_ERROR                         =  92302 ,
    SM_Z_IN_POSITION_ERROR                          =  92303 ,

    // Transfer Tray
    SM_TRANSFER_TRAY_OUT                            =  2401 ,
    SM_TRANSFER_TRAY_IN                             =  2402 ,
    SM_TRANSFER_TRAY_OUT_ERROR                      =  92401 ,
    SM_TRANSFER_TRAY_IN_ERROR                       =  92402 ,

    //Gripper
    SM_GRIPPER_DEFAULT_POSITION                     =  2451 ,
    /// <summary>
    /// Gripper values use 2451 to 2453, the upper half of the 2400 range, whose lower part holds
    /// the transfer tray at 2401 and 2402.
    /// </summary>
    SM_GRIPPER_SET_POSITION                         =  2452 ,
    SM_GRIPPER_IN_POSITION                          =  2453 ,
    SM_GRIPPER_DEFAULT_POSITION_ERROR               =  92451 ,
    SM_GRIPPER_SET_POSITION_ERROR                   =  92452 ,
    SM_GRIPPER_IN_POSITION_ERROR                    =  92453 ,

    // Emission Filter
      SM_EM_FILTER_DEFAULT_POSITION       = 2501,
      SM_EM_SET_FILTER                    = 2502,
      SM_EM_FILTER_IN_POSITION            = 2503,
      SM_EM_FILTER_DEFAULT_POSITION_ERROR = 92501,
      SM_EM_SET_FILTER_ERROR              = 92502,
      SM_EM_FILTER_IN_POSITION_ERROR      = 92503,

    //Emission Shutter
      SM_EM_SHUTTER_CLOSE   = 2601,
      SM_EM_SHUTTER_OPEN    = 2602, 
      SM_EM_SHUTTER_IS_OPENED   = 2603,
      SM_EM_SHUTTER_CLOSE_ERROR = 92601,
      SM_EM_SHUTTER_OPEN_ERROR  = 92602, 
      SM_EM_SHUTTER_IS_OPENED_ERROR = 92603,

    // Excitation Filter
      SM_EX_FILTER_DEFAULT_POSITION       = 2701,
      SM_EX_SET_FILTER                    = 2702,
      SM_EX_FILTER_IN_POSITION            = 2703,
      SM_EX_FILTER_DEFAULT_POSITION_ERROR = 92701,
      SM_EX_SET_FILTER_ERROR              = 92702,
      SM_EX_FILTER_IN_POSITION_ERROR      = 92703,

    //Excitation Shutter
      SM_EX_SHUTTER_CLOSE                 = 2801,
      SM_EX_SHUTTER_OPEN                  = 2802, 
      SM_EX_SHUTTER_IS_OPENED             = 2803,
      SM_EX_SHUTTER_CLOSE_ERROR           = 92801,
      SM_EX_SHUTTER_OPEN_ERROR            = 92802, 
      SM_EX_SHUTTER_IS_OPENED_ERROR       = 92803,

    //Vacuum Chuck
      SM_VACUUM_CHUCK_HOLDING      = 2901,
      SM_VACUUM_CHUCK_NO_HOLDING   = 2902,
      SM_VACUUM_CHUCK_HOLDING_ERROR    = 92901,
      SM_VACUUM_CHUCK_NO_HOLDING_ERROR = 92902,

    // Image Capture
      SM_IMAGE_CAPTURE_CONFIG             = 3001,
      SM_IMAGE_CAPTURE_ARM_CCD            = 3002,
      SM_IMAGE_CAPTURE_ON                 = 3003,
      SM_IMAGE_CAPTURE_OFF                = 3004,
      SM_IMAGE_CAPTURE_DATA_TRANSFER      = 3005,
      SM_IMAGE_CAPTURE_CONFIG_ERROR       = 93001,
      SM_IMAGE_CAPTURE_ARM_CCD_ERROR      = 93002,
      SM_IMAGE_CAPTURE_ON_ERROR           = 93003,
      SM_IMAGE_CAPTURE_OFF_ERROR          = 93004,
      SM_IMAGE_CAPTURE_DATA_TRANSFER_ERROR= 93005,

    // Command Process State Machine
    SM_RPM_COMMAND_PROCESS                          =  5101 ,
    SM_RPM_COMMAND_QUEUE_RUN                        =  5102 ,
    SM_RPM_COMMAND_PROCESS_ERROR                    =  95101 ,
    SM_RPM_COMMAND_QUEUE_RUN_ERROR                  =  95102 ,
  };
    
  public struct ThreadsParamsInfo
  {
    /// <summary>
    /// Holds one slot each for a string, a double and an int beside the type field; as a struct, a
    /// default instance has a null string and zeros.
    /// </summary>
    public eThreadInfoType type;
    public System.String strVal;
    public Double dVal;
    public int iVal;
  }

  public enum eSystemInfoType
  {
    SystemOnElapsedTime,
    CCDTemperature,
    ThermoCyclerTemperature,
    LampOnTime
  }

  public enum BaseParameters
  {
    /// <summary>
    /// Twenty-two members, numbered 0 to 21; appending a member keeps the existing numbers, while
    /// inserting one earlier shifts all that follow.
    /// </summary>
    BaselineCorrectionMethod,
    CtThresholdMethod,
    CtThreshold,
    PeakSensitivity,
    AutoCallConfidenceThreshold,
    PeakDetectionRange,
    ForceAutoDetection,
    QualityThreshold,
    PeakDivide,
    HierarchicalClusteringMethod,
    SelectedAttributeIndex,
    RatioThresholdMethod,
    RatioThreshold,
    TargetCtRange,
    ConfidenceThreshold,
    NormalizationMethod,
    CycleIndex,
    PeakRatioThreshold,
    DirtyAttributes,
    GlobalNTC,
    GenotypingClusteringMethod,
    TargetCtRangeMethod
  }
}
