/*
 * Holds a text file's name and content for the view.
 */
namespace DormeTix.TextFiles.Models
{
    public class TextFilesViewModel
    {
        public string FileName { get; set; } = string.Empty;
        public string FileContent { get; set; } = string.Empty;
    }
}
