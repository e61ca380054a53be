/// <summary>
/// The kinds of chat message: text (Str in the AI lessons), a picture, a video, and the score card
/// of a spoken word or sentence.
/// </summary>
public enum MsgTypeEnum
{
    Text,
    Str,
    Picture,
    Video,
    WordScore,
    SentenceScore
}
