/*
 * Maps a question-set XML document onto nested classes through XmlSerializer attributes, and
 * separately describes the JSON shape of a question set. The root, gradItems, holds question-set
 * elements, and each carries attributes, category refs, media capture settings, stimulus passages
 * and question-set members. Each member in turn holds its stem, insert-sentence tasks, write-in
 * answers, answer choice sets, explanations, essay questions, and its own stimulus and capture.
 * Paragraphs are the leaf type shared by most branches. RWLS_Entity and its two lists mirror a
 * set's id, category, file path, version, question count, uuid, resources and questions as plain
 * properties.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CyvaZa.entity
{
    #region Writing Data Entity
    [XmlRoot(ElementName = "gradItems")]
    public class RWLS_QA
    {
        /// <summary>
        /// Each question-set child of the root becomes one array entry, because XmlElement on an
        /// array maps repeated elements directly with no wrapping element.
        /// </summary>
        [XmlElement("question-set")]
        public contentItemResources[] QScontentItemName { get; set; }
    }
    public class contentItemResources
    {
        /// <summary>
        /// contentItemName and difficulty are read from attributes of the question-set element, not
        /// from child elements.
        /// </summary>
        [XmlAttribute("contentItemName")]
        public string contentItemName { get; set; }
        [XmlAttribute("difficulty")]
        public string difficulty { get; set; }
        [XmlElement("categoryRefs")]
        public categoryRefsResources[] categoryRefsA { get; set; }
        [XmlElement("mediaCapture")]
        public mediaCaptureResources[] mediaCapture { get; set; }
        [XmlElement("stimulus")]
        public stimulusItemResources[] stimulus { get; set; }
        [XmlElement("question-set-member")]
        public QSMemberResources[] QSMember { get; set; }
    }

    public class mediaCaptureResources
    {
        [XmlAttribute("prepTime")]
        public int prepTime { get; set; }
        [XmlAttribute("recordTime")]
        public int recordTime { get; set; }
        [XmlAttribute("type")]
        public string type { get; set; }
    }

    public class stimulusItemResources
    {
        [XmlElement("passage")]
        public passageItemResources[] passage { get; set; }        
    }

    public class passageItemResources
    {
        [XmlElement("para")]
        public paraResources[] para { get; set; }
    }

    public class paraResources
    {
        /// <summary>
        /// Holds mixed content. XmlText with XmlAnyElement collects plain text runs as strings, and
        /// any child element not claimed by another member is kept as an XmlElement, in document
        /// order. This keeps inline markup inside a paragraph.
        /// </summary>
        [XmlText(typeof(string))]
        [XmlAnyElement]
        public object[] paraText { get; set; }
        [XmlAttribute("correct")]
        public string cChoice { get; set; }
        [XmlAttribute("correctAnswer")]
        public string iChoice { get; set; }
        [XmlElement("mediaObject")]
        public mediaResources[] mediaObject { get; set; }
        [XmlElement("mediaExhibit")]
        public mediaResources[] mediaExhibit { get; set; }
    }

    public class itemList
    {
        [XmlAttribute("type")]
        public string listType { get; set; }
        [XmlElement("item")]
        public listItem[] item { get; set; }
    }

    public class listItem
    {
        [XmlText]
        public string itemText { get; set; }
    }

    public class highlightSpanResources
    {
        [XmlText]
        public string highlightText { get; set; }
        [XmlElement("id")]
        public string highlightT { get; set; }
    }

    public class emphasisResources
    {
        [XmlText]
        public string emphasisText { get; set; }
        [XmlElement("emphasis-type")]
        public string emphasisT { get; set; }
    }

    public class mediaResources
    {
        [XmlAttribute("frameType")]
        public string frameType { get; set; }
        [XmlAttribute("mediaRef")]
        public string mediaRef { get; set; }
        [XmlAttribute("type")]
        public string type { get; set; }
    }
    
    public class QSMemberResources
    {
        [XmlAttribute("contentItemName")]
        public string contentItemName { get; set; }
        [XmlAttribute("difficulty")]
        public string difficulty { get; set; }
        [XmlElement("categoryRefs")]
        public categoryRefsResources[] categoryRefsB { get; set; }
        /// <summary>
        /// question-stem reuses the passage shape, so a stem holds para elements just as a passage
        /// does.
        /// </summary>
        [XmlElement("question-stem")]
        public passageItemResources[] questionStem { get; set; }
        /// <summary>
        /// Each insert-sentence entry holds the sentence and the insertion points, both as
        /// paragraph arrays.
        /// </summary>
        [XmlElement("insert-sentence")]
        public insertSentenceResources[] insertSen { get; set; }
        [XmlElement("writeIn")]
        public writeInResources[] writeIn { get; set; }
        [XmlElement("answer-choice-set")]
        public acsSetResources[] acsSet { get; set; }
        [XmlElement("answer-explanation-set")]
        public aeSetResources[] aeSet { get; set; }
        [XmlElement("essayQuestion")]
        public essayQuestionResources[] essayQuestion { get; set; }
        /// <summary>
        /// A member may carry its own stimulus and media capture, using the same types as the
        /// enclosing question set.
        /// </summary>
        [XmlElement("stimulus")]
        public stimulusItemResources[] stimulus { get; set; }
        [XmlElement("mediaCapture")]
        public mediaCaptureResources[] mediaCapture { get; set; }
    }

    public class insertSentenceResources
    {
        /// <summary>
        /// correctAnswerChoiceCount and score are parsed as ints, so a non-numeric attribute makes
        /// deserialization throw, while multipleAnswer stays a string.
        /// </summary>
        [XmlAttribute("correctAnswerChoiceCount")]
        public int choiceCount { get; set; }
        [XmlAttribute("multipleAnswer")]
        public string mChoice { get; set; }
        [XmlAttribute("score")]
        public int iScore { get; set; }
        [XmlAttribute("section-class")]
        public string secClass { get; set; }
        [XmlElement("sentence")]
        public paraResources[] sSen { get; set; }
        [XmlElement("insertion-points")]
        public paraResources[] iPoints { get; set; }
    }

    public class iPoints
    {
        [XmlElement("insertion-points")]
        public paraResources[] iPoint { get; set; }
    }

    public class acsSetResources
    {
        /// <summary>
        /// Each answer-choice element becomes a paragraph, so a choice's correct attribute lands in
        /// paraResources.cChoice.
        /// </summary>
        [XmlElement("answer-choice")]
        public paraResources[] aChoice { get; set; }
        [XmlAttribute("correctAnswerChoiceCount")]
        public int choiceCount { get; set; }
        [XmlAttribute("multipleAnswer")]
        public string mChoice { get; set; }
        [XmlAttribute("score")]
        public int aScore { get; set; }
    }

    public class anChoice
    {
        [XmlText]
        public string choiceText { get; set; }
        [XmlAttribute("correct")]
        public string cChoice { get; set; }
    }

    public class essayQuestionResources
    {
        /// <summary>
        /// minWords stays a string, so the caller must parse it to use it as a numeric limit.
        /// </summary>
        [XmlAttribute("minWords")]
        public string minWords { get; set; }
        [XmlElement("essayTopic")]
        public essayTopicResources[] essayTopic { get; set; }
    }

    public class essayTopicResources
    {
        /// <summary>
        /// An essay topic's stimulus uses stimulusResourcesB, which, unlike stimulusItemResources,
        /// also accepts para directly under stimulus, beside passage.
        /// </summary>
        [XmlElement("stimulus")]
        public stimulusResourcesB[] stimulusB { get; set; }
    }

    public class stimulusResourcesB
    {
        [XmlElement("para")]
        public paraResources[] para { get; set; }
        [XmlElement("passage")]
        public passageItemResources[] passageB { get; set; }
    }

    public class aeSetResources
    {
        [XmlElement("answer-explanation")]
        public passageItemResources[] aeItem { get; set; }
    }

    public class writeInResources
    {
        [XmlAttribute("answers")]
        public string answers { get; set; }
    }

    public class categoryRefsResources
    {
        /// <summary>
        /// Category names sit two levels down: categoryRefs, then catRef-GRAD-UQTopic elements,
        /// whose categoryName attribute holds the text.
        /// </summary>
        [XmlElement("catRef-GRAD-UQTopic")]
        public catRefGRADUQTopicResources[] catRefGRADUQTopic { get; set; }
    }

    public class catRefGRADUQTopicResources
    {
        [XmlAttribute("categoryName")]
        public string categoryName { get; set; }
    }
    #endregion
    /// <summary>
    /// Plain properties with lower-case names, matched by name when filled from JSON.
    /// number_of_questions is an int here, whereas QuestionArchiveEntity.GradeDetail keeps the same
    /// field as a string.
    /// </summary>
    public class RWLS_Entity
    {
        public string id { get; set; }

        public string category { get; set; }

        public string filepath { get; set; }

        public string version { get; set; }
        
        public int number_of_questions { get; set; }

        public string uuid { get; set; }

        /// <summary>
        /// resources and each question's own resource list both use RWLS_Entity_Resources entries.
        /// </summary>
        public List<RWLS_Entity_Resources> resources { get; set; }

        public List<RWLS_Entity_Questions> questions { get; set; }

    }

    public class RWLS_Entity_Resources
    {
        public string url { get; set; }

        public string identifier { get; set; }

        public string content_type { get; set; }

    }

    public class RWLS_Entity_Questions
    {
        public string id { get; set; }

        public string uuid { get; set; }

        public string difficulty { get; set; }

        public string question_stem { get; set; }

        public List<RWLS_Entity_Resources> resources { get; set; }

    }
}
