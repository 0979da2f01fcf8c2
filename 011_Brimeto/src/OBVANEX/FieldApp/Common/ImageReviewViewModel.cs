/*
 * View model for the image review view: Initialize copies the file name and image index from the
 * ImageReviewViewModelData passed as data, and any other argument type fails the cast.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public class ImageReviewViewModelData
  {
    public string Filename { get; set; }

    public int ImageIndex { get; set; }
  }

  public class ImageReviewViewModel : ViewModelBaseEx
  {
    public string Filename { get; set; }

    public int ImageIndex { get; set; }


    public ImageReviewViewModel()
      : base ("ImageReviewView")
    {
    }

    public override void Initialize(object data)
    {
      var viewModelData = (ImageReviewViewModelData) data;
      this.Filename = viewModelData.Filename;
      this.ImageIndex = viewModelData.ImageIndex;
    }
  }
}
