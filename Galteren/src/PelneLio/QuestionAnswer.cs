/*
 * Holds one question text with its answer, both set by the constructor and left writable, without
 * validation.
 */
using System;
using Galteren.Utility;
using Newtonsoft.Json;

namespace Galteren.PelneLio
{
    public class QuestionAnswer
    {
        public String Question { get; set; }
        public String Answer { get; set; }
        public QuestionAnswer(String question, String answer)
        {
            Question = question;
            Answer = answer;
        }
    }
}
