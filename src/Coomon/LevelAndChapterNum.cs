/*
 * Pairs a level number with a chapter number as one serializable value.
 */
namespace Coomon
{
    [System.Serializable]
    public struct LevelAndChapterNum
    {
        public int LevelNum;
        public int ChapterNum;
    }
}
