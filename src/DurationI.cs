/*
 * Declares the duration-estimation contract: IDuration hands a client an IDurationSession, the
 * session creates or clones IJobDuration objects, and each job object takes copies, deliver
 * settings and per-sheet details, with CalculateDuration returning an Int32. FunctionID gives each
 * interface method a number, plus connect and remove-ref entries.
 */
using System;

namespace Ixvera.IFace.DurationI
{
  ///<summary>
  ///Enumeration all methods in the interfaces
  ///</summary>
  public enum FunctionID
  {
    /// <summary>
    /// Values are implicit and follow declaration order, from 0 here to 12 for
    /// JOBDURATION_CALCULATE_DURATION, so inserting or reordering a member shifts every later
    /// number.
    /// </summary>
    DURATION__CONNECT,
//0
    DURATION__REMOVE_REF,
//1
    DURATION_REGISTER_CLIENT,
//2
    DURATION_UNREGISTER_CLIENT,
//3
    DURATIONSESSION__REMOVE_REF,
//4
    DURATIONSESSION_CREATE_JOB_DURATION,
//5
    DURATIONSESSION_CLONE_JOB_DURATION,
//6
    JOBDURATION__REMOVE_REF,
//7
    JOBDURATION_UPDATE_COPIES,
//8
    JOBDURATION_OPEN_DELIVER,
//9
    JOBDURATION_ADD_SHEET,
//10
    JOBDURATION_CLOSE_DELIVER,
//11
    JOBDURATION_CALCULATE_DURATION,
//12
  }
  ///<summary>
  ///Interface definitions
  ///</summary>
  public interface IDuration
  {
    IDurationSession RegisterClient();

    void UnregisterClient();
  }

  public interface IDurationSession
  {
    IJobDuration CreateJobDuration(System.Int32 copies, System.Boolean collate);

    IJobDuration CloneJobDuration(IJobDuration other);
  }

  public interface IJobDuration
  {
    void UpdateCopies(System.Int32 copies, System.Boolean collate);

    void OpenDeliver(System.Int32 numberOfStaples, FaceOrientation faceOrientation);

    void AddSheet(Media media, System.String mediaPrintMode, FeedingDirection feedingDirection, System.String outputLocation, System.Boolean hasFrontImage, System.Boolean hasBackImage, System.Int32 cyclicIndex, PunchType punchType, FoldType foldType, System.Boolean frontIsColor, System.Boolean backIsColor);

    void CloseDeliver(System.String outputLocation, StapleSettings stapleSettings, TrimSettings trimSettings);

    System.Int32 CalculateDuration();
  }

  public interface IInterfaceBrokers
  {
    InterfaceBroker DurationI {
      get;
    }

  }

  /// <summary>
  /// Members take implicit values, TopLeft as 0 through Middle as 8, so reordering them changes
  /// their numbers; PunchType and Trimming below follow the same rule.
  /// </summary>
  public enum StaplePosition
  {
    TopLeft,
    TopRight,
    BottomLeft,
    BottomRight,
    LeftEdge,
    RightEdge,
    TopEdge,
    BottomEdge,
    Middle,
  }
  public enum PunchType
  {
    PunchingNone,
    PunchingFixed,
    PunchingTwo,
    PunchingThree,
    PunchingFour,
  }
  public enum Trimming
  {
    None,
    OneWay,
    ThreeWay,
  }
}
