/*
 * Plain data for one level: its number, orientation, optional tutorial id and ordered chunk prefab
 * indices, plus a multi-line text dump for logging.
 */
namespace Classes.Impl.Levels
{
    using System.Collections.Generic;
    using System.Text;

    public class LevelMetadata
    {
        public int Number { get; set; }

        public bool IsUpsideDown { get; set; }

        public string TutorialId { get; set; }

        public List<int> ChunksIndexes { get; set; }

        /// <summary>
        /// A null or empty id means the level has no tutorial.
        /// </summary>
        public bool HasTutorial => !string.IsNullOrEmpty(this.TutorialId);

        /// <summary>
        /// Prints the chunk indices space-separated on one line, and "none" when the tutorial id is
        /// missing.
        /// </summary>
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("#" + this.Number);
            stringBuilder.AppendLine("LevelMetadata.IsUpsideDown: " + this.IsUpsideDown);
            stringBuilder.AppendLine("LevelMetadata.Chunks:");

            // Negative values mark flipped chunks.
            foreach (int chunksIndex in this.ChunksIndexes)
                stringBuilder.Append(chunksIndex + " ");

            stringBuilder.AppendLine();
            stringBuilder.AppendLine("LevelMetadata.TutorialId: " +
                                     (string.IsNullOrEmpty(this.TutorialId) ? "none" : this.TutorialId));

            return stringBuilder.ToString();
        }
    }
}
