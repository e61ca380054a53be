/// <summary>
/// Eighteen task unit kinds, startExam zero through EnglishLetters seventeen, valued by declaration
/// order.
/// </summary>
public enum NewTaskUnitType
{
	startExam,
	audioBook,
	wordSpeaking,
	wordReading,
	wordListening,
	articleReading,
	articleSpeaking,
	articleListening,
	dialogueReading,
	dialogueListening,
	dialogueSpeaking,
	wordRecognition,
	wordSelection,
	wordDictation,
	wordTranslation,
	unitExercises,
	IPA,
	EnglishLetters
}
