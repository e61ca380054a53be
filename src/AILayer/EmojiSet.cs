namespace AILayer
{
    /// <summary>
    /// The emoji pictures of the chat lessons, Resources/Chat/Emoji_&lt;set&gt;_&lt;expression&gt;.
    /// </summary>
    public enum EmojiSet
    {
        Coach,
        Student
    }

    public enum EmojiExpression
    {
        Happy,
        Sad,
        Surprised,
        Thinking
    }
}
