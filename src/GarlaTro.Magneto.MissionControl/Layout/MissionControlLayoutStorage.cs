/*
 * Stores the mission control layout as JSON through the toolbar controller and prepares a
 * screenshots folder under the system temp path when constructed. Reading fetches the JSON,
 * deserializes it on the given scheduler and passes each component through a screenshot reader.
 * Writing passes the components through a screenshot writer before serializing and sending them.
 * Both converters are visitors over each item's ambassador component, and each read or write
 * builds a fresh converter.
 */
using Common.Logging;
using BrariVan.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using GarlaTro.Infrastructure.Contracts;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.MissionControl.Contracts.Layout;
using GarlaTro.Magneto.MissionControl.Contracts.ToolbarIntegration;
using GarlaTro.Magneto.MissionControl.ToolbarIntegration;

namespace GarlaTro.Magneto.MissionControl.Layout
{
   internal sealed class MissionControlLayoutStorage : IMissionControlLayoutStorage
   {
      private readonly IToolbarController _storage;
      private readonly IFileSystem _fileSystem;
      private readonly TaskScheduler _scheduler;
      private readonly ISerializer _serializer;
      private readonly string _path;

      /// <summary>
      /// Walks a layout array with the visitor pattern and rebuilds each item around a possibly
      /// replaced ambassador component, letting subclasses decide what happens to window
      /// components.
      /// </summary>
      private abstract class BaseScreenshotConverter : IAmbassadorComponentLayoutVisitor
      {
         private BaseAmbassadorComponentLayout _ambassadorComponentLayout;
         private MissionControlComponentLayout _currentComponentLayout;
         private readonly List<MissionControlComponentLayout> _components = new List<MissionControlComponentLayout>();

         /// <summary>
         /// Returns one rebuilt item per input in the same order, and an empty array for empty
         /// input. Results pile up in _components across calls, so an instance is meant for a
         /// single conversion.
         /// </summary>
         public MissionControlComponentLayout[] Convert(MissionControlComponentLayout[] items)
         {
            foreach (var item in items)
            {
               // Recorded first so the window visit can name its screenshot after the item's
               // application instance.
               _currentComponentLayout = item;
               // Double dispatch: Accept calls the Visit overload matching the component's runtime
               // type, which stores the replacement in _ambassadorComponentLayout.
               item.AmbassadorComponent.Accept(this);
               // If no visit has stored a replacement yet, the item keeps its original ambassador
               // component; all other fields are copied unchanged.
               var component = new MissionControlComponentLayout(item.EntryPointId, item.EntryPointLaunchId,
                                                                 item.ApplicationId, item.ApplicationInstanceId,
                                                                 _ambassadorComponentLayout ?? item.AmbassadorComponent,
                                                                 item.IsInProcAmbassadorComponent);
               _components.Add(component);
            }
            return _components.ToArray();
         }

         public void Visit(AmbassadorComponentLayout component)
         {
            _ambassadorComponentLayout = component;
         }

         public void Visit(WindowAmbassadorComponentLayout component)
         {
            // For instance id A1 and component key chart the name is "A1 chart.png", unique per
            // window within an application instance.
            var screenshotFileName = $"{_currentComponentLayout.ApplicationInstanceId} {component.ComponentKey}.png";
            _ambassadorComponentLayout = Convert(component, screenshotFileName);
         }

         /// <summary>
         /// Receives the window layout and its screenshot file name, and returns the component to
         /// store in the rebuilt item.
         /// </summary>
         protected abstract BaseAmbassadorComponentLayout Convert(WindowAmbassadorComponentLayout ambassadorComponent, string screenshotFileName);
      }

      private sealed class ScreenshotReader : BaseScreenshotConverter
      {
         private readonly IFileSystem _fileSystem;
         private readonly string _path;

         public ScreenshotReader(IFileSystem fileSystem, string path)
         {
            _fileSystem = fileSystem;
            _path = path;
         }

         /// <summary>
         /// Returns the window layout it was given, so the rebuilt item holds the same component.
         /// </summary>
         protected override BaseAmbassadorComponentLayout Convert(WindowAmbassadorComponentLayout ambassadorComponent, string screenshotFileName)
         {
            return ambassadorComponent;
         }
      }

      private sealed class ScreenshotWriter : BaseScreenshotConverter
      {
         private readonly IFileSystem _fileSystem;
         private readonly string _path;

         public ScreenshotWriter(IFileSystem fileSystem, string path)
         {
            _fileSystem = fileSystem;
            _path = path;
         }

         protected override BaseAmbassadorComponentLayout Convert(WindowAmbassadorComponentLayout ambassadorComponent, string screenshotFileName)
         {
            return ambassadorComponent;
         }
      }


      private static readonly ILog Logger = LogManager.GetLogger<MissionControlLayoutStorage>();

      public MissionControlLayoutStorage(IToolbarControllerProxy storage, IFileSystem fileSystem, ISerializer serializer, TaskScheduler scheduler)
      {
         Guard.ArgumentIsNotNull(storage, nameof(storage));
         Guard.ArgumentIsNotNull(fileSystem, nameof(fileSystem));
         Guard.ArgumentIsNotNull(storage, nameof(storage));
         Guard.ArgumentIsNotNull(serializer, nameof(serializer));

         _storage = storage;
         _fileSystem = fileSystem;
         _scheduler = scheduler;
         _serializer = serializer;
         // Screenshots live in a fixed subfolder of the temp directory, shared by every reader and
         // writer this instance creates.
         _path = Path.Combine(_fileSystem.GetTempPath(), "mission-control-screenshots");
         // Failures are only logged, so construction succeeds even if the folder cannot be made.
         CreateDirectory(_fileSystem, _path);
      }

      public Task<MissionControlComponentLayout[]> ReadAsync()
      {
         // Deserialization and conversion run as a continuation on the supplied scheduler, not on
         // the thread that finished the read.
         return _storage.ReadMissionControlLayout().ContinueWith(task =>
         {
            // If the read faulted, Result rethrows and the returned task faults as well.
            var json = task.Result;
            // Null from the serializer becomes an empty array, so callers never get null.
            var components = (_serializer.DeserializeFromString<MissionControlComponentLayout[]>(json) ?? new MissionControlComponentLayout[0]);
            var reader = new ScreenshotReader(_fileSystem, _path);
            return reader.Convert(components);
         }, _scheduler);
      }

      public Task WriteAsync(MissionControlComponentLayout[] components)
      {
         Guard.ArgumentIsNotNull(components, nameof(components));
         // Conversion happens before serialization so the stored JSON reflects any component the
         // writer replaced.
         var writer = new ScreenshotWriter(_fileSystem, _path);
         var items = writer.Convert(components);
         var json = _serializer.SerializeToString(items);
         // Only the JSON length is logged, not its content.
         Logger.InfoFormat("Mission control is saving layout to storage ({0} characters)", json.Length);
         return _storage.WriteMissionControlLayout(json);
      }

      /// <summary>
      /// Checks before creating so an existing folder is left alone; any exception is logged with
      /// the path and swallowed.
      /// </summary>
      private static void CreateDirectory(IFileSystem fileSystem, string path)
      {
         try
         {
            if (!fileSystem.IsDirectoryExists(path))
            {
               fileSystem.CreateDirectory(path);
            }
         }
         catch (Exception ex)
         {
            Logger.ErrorFormat("Can not create {0}.", ex, path);
         }
      }
   }
}
