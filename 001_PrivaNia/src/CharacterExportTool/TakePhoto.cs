/*
 * Grabs a still from the capture camera's render texture, shows it in a preview with an animated
 * flash, and on confirmation writes it out as a PNG through the content exporter.
 * DownloadButtonClick keeps the latest capture in a field. ConfirmDownloadButtonClick hands that
 * texture to Save, which encodes and then destroys it, while DiscardButtonClick only hides the
 * panel. Start must run before any save, because the exporter is fetched there.
 */
using UnityEngine;
using UnityEngine.UI;
using PrivaNia.DataHandling;

namespace PrivaNia.CharacterExportTool
{
    public class TakePhoto : MonoBehaviour
    {        
        [SerializeField] private Camera captureCamera;
        [SerializeField] private RawImage previewImage;
        [SerializeField] private RawImage flashImage;
        [SerializeField] private GameObject previewPanel;      
        [SerializeField] private ExportToolCharacterLoader characterLoader;
    
        public Animator photoAnimator;
        Texture2D capture;

        IContentExporter contentExporter;

        void Start()
        {
            contentExporter = ContentExporterCreator.GetContentExporter();
        }

        public void DownloadButtonClick()
        {
            // Each press makes a new texture; the previous one, if not saved, is destroyed here.
            if (capture != null)
            {
                Destroy(capture);
            }
            capture = Capture();
            previewImage.texture = capture;
            flashImage.texture = capture;
            Show();
            previewPanel.SetActive(true);
        }
        public void ConfirmDownloadButtonClick()
        {
            // The selected character's sheet name becomes the file name, so a character must be
            // selected first.
            Save(capture, characterLoader.GetSelectedCharacterData().sheetData.name);
            previewPanel.SetActive(false);
        }

        public void DiscardButtonClick()
        {
            previewPanel.SetActive(false);
        }

        public Texture2D Capture()
        {
            // ReadPixels copies from the active render texture, so the camera's target is made
            // active and rendered before reading; captureCamera needs a targetTexture.
            RenderTexture.active = captureCamera.targetTexture;
            captureCamera.Render();
            Texture2D capture = new Texture2D(captureCamera.targetTexture.width, captureCamera.targetTexture.height);
            Rect regionToReadFrom = new Rect(0, 0, captureCamera.targetTexture.width, captureCamera.targetTexture.height);
            capture.ReadPixels(regionToReadFrom, 0, 0);
            // Apply uploads the read pixels; the returned texture is the full target size, and the
            // caller owns it.
            capture.Apply();

            return capture;
        }

        public Texture2D Pack(Texture2D[] textures)
        {
            if (textures == null || textures.Length == 0)
            {
                return null;
            }
            // Starts as a strip wide enough to hold the inputs side by side at the first texture's
            // size; for example, three 256×256 inputs give 768×256. PackTextures then lays them
            // out with no padding and may resize the texture; the rects it returns are not kept.
            Texture2D packedTexture = new Texture2D(textures[0].width * textures.Length, textures[0].height);
            packedTexture.PackTextures(textures, 0);

            return packedTexture;
        }

        public void Save(Texture2D textureToSave, string fileName)
        {
            // Encoding comes before Destroy, since the PNG bytes are all that survive; ".png" is
            // appended to the given name.
            byte[] encodedPng = textureToSave.EncodeToPNG();
            Destroy(textureToSave);

            fileName = fileName + ".png";
            contentExporter.ExportCharacterImage(encodedPng, fileName);
            
        }

        public void Show() 
        {            
            photoAnimator.SetTrigger("TakePhoto");
        }        
    }
}
