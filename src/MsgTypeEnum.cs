/// <summary>
/// The kinds of chat message: text (Str in the chat data, the same kind the chat items read as
/// Text), a picture, a video, and the score card of a spoken word or sentence.
/// </summary>
public enum MsgTypeEnum
{
    Text,
    Str = Text,
    Picture,
    Video,
    WordScore,
    SentenceScore
}
