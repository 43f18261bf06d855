/*
 * Button subclass that exposes styling values as WPF dependency properties: a corner radius, an
 * image with its icon size, and foreground, background and border brushes for picked, hover,
 * pressed and disabled states. The class holds no logic of its own. Each value is only stored so
 * that XAML styles, templates and bindings can set and read it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ClassSwiftLauncher
{
    public class DefaultButton : Button
    {
        /// <summary>
        /// The CLR wrappers only forward to GetValue and SetValue. XAML and bindings set the value
        /// through the DependencyProperty directly, so code added to a setter would not run for
        /// them.
        /// </summary>
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }       
       /// <summary>
       /// The registered name must match the wrapper property name for XAML to resolve it. Empty
       /// PropertyMetadata gives the type's default, here a CornerRadius of all zeros.
       /// </summary>
       public static readonly DependencyProperty CornerRadiusProperty =
           DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(DefaultButton), new PropertyMetadata());

        public ImageSource ButtonImage
        {
            get { return (ImageSource)GetValue(ButtonImageProperty); }
            set { SetValue(ButtonImageProperty, value); }
        }       
        /// <summary>
        /// AffectsRender makes WPF re-render the button whenever the image changes. The default is
        /// null, meaning no image.
        /// </summary>
        public static readonly DependencyProperty ButtonImageProperty =
            DependencyProperty.Register("ButtonImage", typeof(ImageSource), typeof(DefaultButton), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public int IconWidth
        {
            get { return (int)GetValue(IconWidthProperty); }
            set { SetValue(IconWidthProperty, value); }
        }        
        
        /// <summary>
        /// Defaults to 28. A default value's type must match the registered type exactly, which is
        /// why the int literal 28 is used here.
        /// </summary>
        public static readonly DependencyProperty IconWidthProperty =
            DependencyProperty.Register("IconWidth", typeof(int), typeof(DefaultButton),new PropertyMetadata(28));

        /// <summary>
        /// Registered as float rather than double, so the wrapper casts the stored boxed value back
        /// to float.
        /// </summary>
        public float IconHeight
        {
            get { return (float)GetValue(IconHeightProperty); }
            set { SetValue(IconHeightProperty, value); }
        }        
        
        /// <summary>
        /// The default is written as 28.0f because an int or double default for a float property
        /// makes Register throw when the type initializes.
        /// </summary>
        public static readonly DependencyProperty IconHeightProperty =
            DependencyProperty.Register("IconHeight", typeof(float), typeof(DefaultButton),new PropertyMetadata(28.0f));



        #region Type                           
        /// <summary>
        /// Picked brushes default to null, like every brush registered below with empty
        /// PropertyMetadata, so an unset brush reads back as null unless a style or binding
        /// supplies one.
        /// </summary>
        public Brush PickedForngroundColor
        {
            get { return (Brush)GetValue(PickedForngroundColorProperty); }
            set { SetValue(PickedForngroundColorProperty, value); }
        }       
       public static readonly DependencyProperty PickedForngroundColorProperty =
           DependencyProperty.Register("PickedForngroundColor", typeof(Brush), typeof(DefaultButton), new PropertyMetadata());       
       public Brush PickedBackgroundColor
        {
            get { return (Brush)GetValue(PickedBackgroundColorProperty); }
            set { SetValue(PickedBackgroundColorProperty, value); }
        }       
       public static readonly DependencyProperty PickedBackgroundColorProperty =
           DependencyProperty.Register("PickedBackgroundColor", typeof(Brush), typeof(DefaultButton), new PropertyMetadata());       

       public Brush PickedBorderColor
        {
            get { return (Brush)GetValue(PickedBorderColorProperty); }
            set { SetValue(PickedBorderColorProperty, value); }
        }       
       public static readonly DependencyProperty PickedBorderColorProperty =
           DependencyProperty.Register("PickedBorderColor", typeof(Brush), typeof(DefaultButton), new PropertyMetadata());

        #endregion

        #region Hover
        /// <summary>
        /// Hover, pressed and disabled states each get a background brush here and foreground and
        /// border brushes further down. All are independent values, and none falls back to another
        /// when unset.
        /// </summary>
        public Brush HoverBackgroundColor
        {
            get { return (Brush)GetValue(HoverBackgroundColorProperty); }
            set { SetValue(HoverBackgroundColorProperty, value); }
        }       
       public static readonly DependencyProperty HoverBackgroundColorProperty =
           DependencyProperty.Register("HoverBackgroundColor", typeof(Brush), typeof(DefaultButton), new PropertyMetadata());
        #endregion

        #region Pressed
        public Brush PressBackgroundColor
        {
            get { return (Brush)GetValue(PressBackgroundColorProperty); }
            set { SetValue(PressBackgroundColorProperty, value); }
        }       
       public static readonly DependencyProperty PressBackgroundColorProperty =
           DependencyProperty.Register("PressBackgroundColor", typeof(Brush), typeof(DefaultButton), new PropertyMetadata());
        #endregion

        #region Disable
        public Brush DisableBackgroundColor
        {
            get { return (Brush)GetValue(DisableBackgroundColorProperty); }
            set { SetValue(DisableBackgroundColorProperty, value); }
        }       
       public static readonly DependencyProperty DisableBackgroundColorProperty =
           DependencyProperty.Register("DisableBackgroundColor", typeof(Brush), typeof(DefaultButton), new PropertyMetadata());
        #endregion


        #region Type
        public Brush HoverForegroundColor
        {
            get { return (Brush)GetValue(HoverForegroundColorProperty); }
            set { SetValue(HoverForegroundColorProperty, value); }
        }       
       public static readonly DependencyProperty HoverForegroundColorProperty =
           DependencyProperty.Register("HoverForegroundColor", typeof(Brush), typeof(DefaultButton), new PropertyMetadata());

        public Brush PressForegroundColor
        {
            get { return (Brush)GetValue(PressForegroundColorProperty); }
            set { SetValue(PressForegroundColorProperty, value); }
        }       
       public static readonly DependencyProperty PressForegroundColorProperty =
           DependencyProperty.Register("PressForegroundColor", typeof(Brush), typeof(DefaultButton), new PropertyMetadata());

        public Brush DisableForegroundColor
        {
            get { return (Brush)GetValue(DisableForegroundColorProperty); }
            set { SetValue(DisableForegroundColorProperty, value); }
        }       
       public static readonly DependencyProperty DisableForegroundColorProperty =
           DependencyProperty.Register("DisableForegroundColor", typeof(Brush), typeof(DefaultButton), new PropertyMetadata());

        #endregion     
        
        #region Type
        /// <summary>
        /// Border brushes for the hover, pressed and disabled states, completing the per-state set
        /// next to the foreground brushes above.
        /// </summary>
        public Brush HoverBorderColor
        {
            get { return (Brush)GetValue(HoverBorderColorProperty); }
            set { SetValue(HoverBorderColorProperty, value); }
        }       
       public static readonly DependencyProperty HoverBorderColorProperty =
            DependencyProperty.Register("HoverBorderColor", typeof(Brush), typeof(DefaultButton), new PropertyMetadata());

        public Brush PressBorderColor
        {
            get { return (Brush)GetValue(PressBorderColorProperty); }
            set { SetValue(PressBorderColorProperty, value); }
        }       
       public static readonly DependencyProperty PressBorderColorProperty =
           DependencyProperty.Register("PressBorderColor", typeof(Brush), typeof(DefaultButton), new PropertyMetadata());

        public Brush DisableBorderColor
        {
            get { return (Brush)GetValue(DisableBorderColorProperty); }
            set { SetValue(DisableBorderColorProperty, value); }
        }       
       public static readonly DependencyProperty DisableBorderColorProperty =
          DependencyProperty.Register("DisableBorderColor", typeof(Brush), typeof(DefaultButton), new PropertyMetadata());

        #endregion
    }
}
