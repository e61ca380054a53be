/// <summary>
/// Twenty-four task kinds with Chinese identifiers, valued zero to twenty-three.
/// </summary>
public enum TaskMold
{
	课前测验,
	单词口语,
	单词听力,
	单词阅读,
	对话口语,
	对话听力,
	对话阅读,
	文章口语,
	文章阅读,
	文章听力,
	课后测验,
	对话,
	互动视频,
	题目练习,
	智能复习,
	模拟考场,
	智阅读,
	单词教练,
	纳米级语法,
	综合测验,
	重点提炼,
	完形填空,
	字母正音,
	发音全球通
}
