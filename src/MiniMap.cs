/*
 * CreateAll and DeleteAll share IsImage and IsMini, so only .png, .jpg and .jpeg files are
 * touched. Each run skips existing minis rather than shrinking them again.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

/// <summary>
/// Small copies of a folder's images: "name.ext" gets "name_mini.ext" beside it, scaled to the given
/// size.
/// </summary>
public class MiniMap
{
    const string Suffix = "_mini";

    static bool IsImage(string file)
    {
        string ext = Path.GetExtension(file).ToLowerInvariant();
        return ext == ".png" || ext == ".jpg" || ext == ".jpeg";
    }

    static bool IsMini(string file)
    {
        // The match is case-sensitive: "a_MINI.png" counts as a source image.
        return Path.GetFileNameWithoutExtension(file).EndsWith(Suffix);
    }

    public static void CreateAll(string folder, int width, int height)
    {
        foreach (string file in Directory.GetFiles(folder))
        {
            // Skipping minis keeps a second run from making "a_mini_mini.png".
            if (!IsImage(file) || IsMini(file)) continue;
            string ext = Path.GetExtension(file);
            string mini = Path.Combine(folder, Path.GetFileNameWithoutExtension(file) + Suffix + ext);
            using (Image src = Image.FromFile(file))
            using (Bitmap dst = new Bitmap(width, height))
            {
                // The image is stretched to width by height, and its aspect ratio is not kept.
                using (Graphics g = Graphics.FromImage(dst)) g.DrawImage(src, 0, 0, width, height);
                // A .png stays PNG; both .jpg and .jpeg are saved as JPEG.
                dst.Save(mini, ext.ToLowerInvariant() == ".png" ? ImageFormat.Png : ImageFormat.Jpeg);
            }
        }
    }

    public static void DeleteAll(string folder)
    {
        foreach (string file in Directory.GetFiles(folder))
            if (IsImage(file) && IsMini(file)) File.Delete(file);
    }
}
