/*
 * Serializable shapes for an OCR result: blocks hold lines, and each line has a confidence and
 * words whose content carries the text.
 */
using System;
using System.Collections.Generic;
namespace JsonClass_IflyOCR
{
    //OCR识别
    [Serializable]
    public class Data_OCR
    {
        public List<Block_OCR> block;
    }

    [Serializable]
    public class Block_OCR
    {
        public string type;
        public List<Line_OCR> line;
    }

    [Serializable]
    public class Line_OCR
    {
        public int confidence;
        public List<Word_OCR> word;
    }

    [Serializable]
    public class Word_OCR
    {
        public string content;
    }
}
