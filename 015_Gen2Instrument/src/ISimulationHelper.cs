/*
 * Declares prompts for simulated runs; nullable answers pair with canCancel, so callers must
 * handle null.
 */
namespace Gen2Instrument
{
    public interface ISimulationHelper
    {
        bool? AskBooleanQuestion(string question, bool canCancel = false);
        void ShowMessage(string message, bool synchronized = true);
        int? AskMultipleChoiceQuestion(string[] choices, bool canCancel = false);
        string AskQuestion(string question);
    }
}
