/// <summary>
/// The states ExamUploadDataCtrl.SetUploadState shows: uploading, failed (with a retry button) and
/// done (with a look-at-the-answers button).
/// </summary>
public static class UploadState
{
    public const int uploadding = 0;
    public const int failed = 1;
    public const int successed = 2;
}
