/*
 * Names the steps of an update run and tags each log entry with the step it records.
 */
namespace Galtenex.Start
{
    public enum CUAction
    {
        Ping,
        GetClientVersion,
        SaveRemoteZipFile
    }
}
