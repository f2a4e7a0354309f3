// Stand-in for the renderers that Xamarin.Forms' Android platform makes for the views it shows: a view whose type
// has a renderer registered with [assembly: ExportRenderer] gets one when it is first shown, and its
// OnElementChanged runs, as on the phone.
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Host
{
    public static partial class Phone
    {
        static readonly ConditionalWeakTable<Element, object> renderers = new ConditionalWeakTable<Element, object>();
        static bool renderersRegistered;

        /// <summary>
        /// The renderer made for the element, or null when it has none.
        /// </summary>
        public static IVisualElementRenderer RendererOf(Element element)
        {
            return renderers.TryGetValue(element, out object renderer) ? renderer as IVisualElementRenderer : null;
        }

        static void render()
        {
            foreach (VisualElement element in onScreen().OfType<VisualElement>().ToList())
            {
                if (renderers.TryGetValue(element, out _))
                    continue;
                if (!renderersRegistered)
                {
                    renderersRegistered = true;
                    Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
                }
                IVisualElementRenderer renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element, Activity);
                renderers.Add(element, renderer ?? new object());
                renderer?.SetElement(element);
            }
        }
    }
}
