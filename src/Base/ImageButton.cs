/*
 * A WPF Button that adds three ImageSource dependency properties, DownImage, HorImage and
 * NorImage, so that styles, templates or bindings can supply a separate image for each one. The
 * CLR properties only wrap GetValue and SetValue. No code here reacts to the values.
 */
namespace Base
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public class ImageButton : Button
    {
        /// <summary>
        /// Registered without metadata, so each property defaults to null and a change triggers no
        /// callback.
        /// </summary>
        public static readonly DependencyProperty DownImageProperty = DependencyProperty.Register("DownImage", typeof(ImageSource), typeof(ImageButton));
        public static readonly DependencyProperty HorImageProperty = DependencyProperty.Register("HorImage", typeof(ImageSource), typeof(ImageButton));
        public static readonly DependencyProperty NorImageProperty = DependencyProperty.Register("NorImage", typeof(ImageSource), typeof(ImageButton));

        static ImageButton()
        {
        }

        public ImageSource DownImage
        {
            get
            {
                return (ImageSource) base.GetValue(DownImageProperty);
            }
            set
            {
                base.SetValue(DownImageProperty, value);
            }
        }

        public ImageSource HorImage
        {
            get
            {
                return (ImageSource) base.GetValue(HorImageProperty);
            }
            set
            {
                base.SetValue(HorImageProperty, value);
            }
        }

        public ImageSource NorImage
        {
            get
            {
                return (ImageSource) base.GetValue(NorImageProperty);
            }
            set
            {
                base.SetValue(NorImageProperty, value);
            }
        }
    }
}
