// Namespaces that using lines in this project name but that hold none of the types it uses; each
// needs one type to exist.
namespace BravoLia.Commons.Converters { internal static class UsingTarget { } }
namespace BravoLia.Commons.Helpers { internal static class UsingTarget { } }
namespace BravoLia.Commons.Input { internal static class UsingTarget { } }
namespace BravoLia.Runner.Abstractions.FitnessAndCoaching { internal static class UsingTarget { } }
namespace BravoLia.Runner.Android.Activities.Trainer { internal static class UsingTarget { } }
namespace BravoLia.Runner.Android.Adapters { internal static class UsingTarget { } }
namespace BravoLia.Runner.Android.Apps { internal static class UsingTarget { } }
namespace BravoLia.Runner.Android.Fragments.IntervalTraining { internal static class UsingTarget { } }
namespace BravoLia.Runner.Android.Fragments.ModalPages { internal static class UsingTarget { } }
namespace BravoLia.Runner.Android.Library.Garmin { internal static class UsingTarget { } }
namespace BravoLia.Runner.Android.Library.Sansung { internal static class UsingTarget { } }
namespace BravoLia.Runner.Android.Resources.Drawables { internal static class UsingTarget { } }
namespace BravoLia.Runner.Android.Services.Handlers { internal static class UsingTarget { } }
namespace BravoLia.Runner.Commons.Input { internal static class UsingTarget { } }
namespace BravoLia.Runner.Commons.Interfaces { internal static class UsingTarget { } }
namespace BravoLia.Runner.Commons.Resources { internal static class UsingTarget { } }
namespace BravoLia.Runner.Commons.Services { internal static class UsingTarget { } }
namespace BravoLia.Runner.Commons.Strava { internal static class UsingTarget { } }
namespace BravoLia.Runner.Commons.Views.Interfaces.Settings { internal static class UsingTarget { } }
namespace BravoLia.Runner.Models { internal static class UsingTarget { } }
namespace BravoLia.Runner.Models.FitnessAndCoaching { internal static class UsingTarget { } }
