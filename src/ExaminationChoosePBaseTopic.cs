/// <summary>
/// The choice topics of an examination paper. A choice topic's options are texts or images; the
/// paper names the kind with these values' names.
/// </summary>
public class ExaminationChoosePBaseTopic
{
    public enum OptionsType
    {
        TXT,
        IMG
    }
}
