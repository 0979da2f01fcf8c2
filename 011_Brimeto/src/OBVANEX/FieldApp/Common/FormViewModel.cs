/*
 * Runs one data-collection form for a single entity. Initialize either resumes a form parked on
 * the static stack or cache, or loads or creates the entity from the current job. It then builds
 * page, group, attribute and sub-inspection elements from the entity's field action definition,
 * starts geometry collection and queues missing images for download. Each element edit passes
 * through element_ValueChanged, which records the value in _editedValues and re-runs the usage
 * expressions of dependent steps, raising visibility, read-only and collapsed events for the view.
 * Save writes geometry and element values into the entity, stores it and then saves any cached
 * child forms; Cleanup must follow Initialize to release the event subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using Brimeto.MGISSDK.Data.Common;
using Brimeto.MGISSDK.Data.Field;
using Brimeto.MGISSDK.Data.FieldActions;
using Brimeto.MGISSDK.Geometries;
using Brimeto.MGISSDK.Positions;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.Elements;
using Brimeto.OBVANEX.Resources;

namespace Brimeto.OBVANEX.FieldApp.Common
{
  /// <summary>
  /// Each instance serves one open form. The static _openForms stack and _formCache dictionary,
  /// shared by all instances, link a parent form to the sub-inspection forms it opened.
  /// </summary>
  public class FormViewModel : ViewModelBaseEx
  {
    #region Fields

    /// <summary>
    /// These service handles are read from the singletons when the instance is constructed, not
    /// when Initialize runs.
    /// </summary>
    private readonly ApplicationController _applicationController = ApplicationController.Instance;
    private readonly SettingsManager _settingsManager = SettingsManager.Instance;
    private readonly DataManager _dataManager = ApplicationController.Instance.DataManager;
    private readonly SyncManager _syncManager = ApplicationController.Instance.SyncManager;
    /// <summary>
    /// Both are assigned in Initialize, so they are unset until then; _positionSource is replaced
    /// whenever the controller reports a new position source.
    /// </summary>
    private IElementFactory _elementFactory;
    private IPositionSource _positionSource;
    private readonly GeometryCollector _geometryCollector = ApplicationController.Instance.GeometryCollector;
    private Job _job;
    private Entity _entity;
    /// <summary>
    /// True when the form created the entity. It decides the cancel message, whether hidden values
    /// are cleared to DBNull on save, whether EvaluateAllRules runs, and whether a child save is
    /// parked in the cache.
    /// </summary>
    private bool _isNewFeature;
    /// <summary>
    /// Set only by edits to elements that are not auto fields; together with the geometry
    /// collector's flag it drives HasChanges.
    /// </summary>
    private bool _valuesChangedDueToUserAction;
    private bool _userValuesChanged;
    private bool _isReadOnly;
    private readonly BinaryObjectHandler _binaryObjectHandler = ApplicationController.Instance.DataManager.BinaryObjectHandler;
    /// <summary>
    /// Parent entity and relationship definition, Guid.Empty when the form was not opened from a
    /// parent. Save uses them to create the parent relationship, and cache lookups use them to find
    /// a form's children.
    /// </summary>
    private Guid _parentEntityId;
    private Guid _parentRelationshipDefId;
    private PositionStatus _positionStatus = new PositionStatus();
    private readonly List<Element> _elements = new List<Element>();
    /// <summary>
    /// Maps every step, including page views and group children, to its element. _elements holds
    /// only top-level elements, so rule evaluation finds dependent elements through this
    /// dictionary.
    /// </summary>
    private readonly Dictionary<StepDefinition, Element> _elementDict = new Dictionary<StepDefinition, Element>();
    /// <summary>
    /// Pending edits, handed to the expression evaluators so usage and value expressions see values
    /// the user typed before they reach the entity. AddToEditedValues keys them by step name.
    /// </summary>
    private readonly Dictionary<string, object> _editedValues = new Dictionary<string, object>();
    private readonly AutoFieldHandler _autoFieldHandler = new AutoFieldHandler();
    /// <summary>
    /// Filled by CreateImageElementItem while elements are built, and handed to the sync manager at
    /// the end of Initialize.
    /// </summary>
    private readonly List<FileDownloadInfo> _imagesToDownload = new List<FileDownloadInfo>();
    /// <summary>
    /// The sub-inspection element whose selection opened a child form. While it is set, further
    /// value changes from that element do not open another form; OnSubInspectionClosed clears it.
    /// </summary>
    private SubInspectionElement _lastOpenedSubInspectionElement;

    /// <summary>
    /// Public delegate fields the view attaches to. Cleanup asks the controller to check that
    /// PositionStatusChanged has no subscribers left.
    /// </summary>
    public EventHandler PositionStatusChanged;
    public EventHandler ElementVisibilityChanged;
    public EventHandler ElementReadOnlyChanged;
    public EventHandler ElementCollapsedChanged;

    #endregion

    public FormViewModel() : base("FormView") { }

    #region ViewModelBase overrides

    /// <summary>
    /// Order matters. Elements from an earlier run are cleared first, position tracking is started,
    /// then the entity is resolved before elements are built, because building reads the entity,
    /// its field action definition and any pending edits.
    /// </summary>
    public override void Initialize(object data)
    {
      // Releases elements left from a previous Initialize so their handlers are not attached
      // twice.
      ClearElements();
      // A direct cast, so data of any other type throws InvalidCastException.
      FormViewModelData formData = (FormViewModelData)data;

      _elementFactory = Services.Get<IElementFactory>();
      _positionSource = _applicationController.PositionSource;
      // Cleanup detaches these four handlers. Without it, the singletons keep references to this
      // instance.
      _syncManager.ImageDownloadCompleted += syncManager_ImageDownloadCompleted;
      _applicationController.PositionSourceChanged += applicationController_PositionSourceChanged;
      _positionSource.NewPosition += positionSource_NewPosition;
      _positionSource.ReceivingPositionsChanged += positionSource_ReceivingPositionsChanged;
      // Sets an initial status from the current source before any new position arrives.
      UpdatePositionStatus();

      _applicationController.PrepareForDataCollection();

      _job = _dataManager.CurrentJob;
      // formData.Guid is an entity ID when editing or resuming, but an entity definition ID when
      // Create is set.
      FormViewModel instanceToResume = GetInstanceToResume(formData.Guid);
      if (instanceToResume != null)
      {
        // State is copied from the parked instance, but its elements are not reused; they are
        // rebuilt below from the shared entity together with the copied edits.
        _entity = instanceToResume._entity;
        _isNewFeature = instanceToResume._isNewFeature;
        _isReadOnly = instanceToResume._isReadOnly;
        _parentEntityId = instanceToResume._parentEntityId;
        _parentRelationshipDefId = instanceToResume._parentRelationshipDefId;
        _applicationController.StartEntityEdit(_entity, _isNewFeature);
        _editedValues.Clear();
        _valuesChangedDueToUserAction = instanceToResume._valuesChangedDueToUserAction;
        // The entries are copied into this instance's own dictionary, so CreateElement can prefer
        // the values that were pending when the form was left.
        foreach (string key in instanceToResume._editedValues.Keys)
        {
          _editedValues.Add(key, instanceToResume._editedValues[key]);
        }
      }
      else
      {
        // Create builds a blank entity from the definition; otherwise the existing entity is
        // fetched from the job.
        if (formData.Create)
        {
          EntityDefinition entityDefinition = _dataManager.CurrentProject.GetEntityDefinition(formData.Guid);
          _entity = _job.CreateNewEntity(entityDefinition);
        }
        else
          _entity = _job.GetEntity(formData.Guid);
        _isNewFeature = formData.Create;
        _isReadOnly = formData.IsReadOnly;
        _parentEntityId = formData.ParentEntityId;
        _parentRelationshipDefId = formData.ParentRelationshipDefId;
        // Must run after the parent IDs are assigned, because UpdateOriginAttribute reads
        // _parentEntityId and _parentRelationshipDefId.
        if (formData.Create)
          UpdateOriginAttribute();
        _applicationController.StartEntityEdit(_entity, _isNewFeature);
        _editedValues.Clear();
        // A fresh form starts with no user edits, so HasChanges then depends only on the geometry.
        _valuesChangedDueToUserAction = false;
      }

      Log.Instance.InfoFormat("{0} feature of type '{1}'", _isNewFeature ? "Creating" : "Editing", _entity.Definition.Name);
      // The handler must be initialized before CreateElements, because CreateElement registers
      // auto-field elements with it.
      _autoFieldHandler.Initialize();

      AttributeSet attributeSet = _entity.AttributeSet;
      // Must come before the download block below, because building image and signature elements
      // fills _imagesToDownload.
      CreateElements();
      // Collection starts from the entity's stored geometry and accuracy, so an unchanged geometry
      // is left as it was when the form is saved.
      _geometryCollector.StartGeometryCollection(_entity.Geometry, _entity.Definition, _entity.EstimatedAccuracy);

      // After we have created the form and we have elements, start loading images.
      // Send off images to the download manager and let it begin downloading in the
      // background.

      // First create the caches directory if it this is the first time to need it.
      if (_imagesToDownload.Count > 0 && _syncManager.CanDownloadImages)
      {
        // Downloads run in the background; each completion comes back through
        // syncManager_ImageDownloadCompleted.
        _syncManager.DownloadImagesAsync(_imagesToDownload);
      }
      else
      {
        // When downloads cannot start now, only the cache directory of the first queued file is
        // created; every queued item stays blank.
        if (_imagesToDownload.Count > 0)
        {
          string imageCacheDir = Path.GetDirectoryName(_imagesToDownload[0].FileName);
          if (!Directory.Exists(imageCacheDir))
            Directory.CreateDirectory(imageCacheDir);
        }
      }
    }

    /// <summary>
    /// Mirrors Initialize. It unsubscribes from the current _positionSource, which may not be the
    /// source that was subscribed first, because applicationController_PositionSourceChanged moves
    /// the handlers.
    /// </summary>
    public override void Cleanup()
    {
      ClearElements();
      _syncManager.ImageDownloadCompleted -= syncManager_ImageDownloadCompleted;
      _applicationController.PositionSourceChanged -= applicationController_PositionSourceChanged;
      _positionSource.NewPosition -= positionSource_NewPosition;
      _positionSource.ReceivingPositionsChanged -= positionSource_ReceivingPositionsChanged;
      _applicationController.CheckEventHasNoSubscribers(PositionStatusChanged);
      base.Cleanup();
    }

    /// <summary>
    /// Handlers are detached before disposal so disposed elements no longer call back into this
    /// instance. _elementDict is cleared as well, since its entries point at the same elements.
    /// </summary>
    private void ClearElements()
    {
      // Added code to clear and dispose of elements
      // since they serve no purpose at this point and are expensive to maintain
      // in memory.
      Dispose(_positionElement);
      _positionElement = null;
      foreach (Element element in _elements)
      {
        element.ValueChanged -= element_ValueChanged;
        element.Activated -= OnActivatedChanged;
        element.Deactivated -= OnActivatedChanged;
        Dispose(element);
      }
      _elements.Clear();
      _elementDict.Clear();
    }
    /// <summary>
    /// Element converts implicitly to IDisposable, so the null check is what covers a
    /// _positionElement that was never set.
    /// </summary>
    private void Dispose(Element element)
    {
      IDisposable disposable = element;
      if ( disposable != null )
      {
        disposable.Dispose();
      }
    }

    #endregion

    #region Properties used by the view

    public Entity Entity { get { return _entity; } }
    public GeometryCollector GeometryCollector { get { return _geometryCollector; } }
    public bool IsNewFeature { get { return _isNewFeature; } }
    public bool IsReadOnly { get { return _isReadOnly; } }

    private PositionElement _positionElement;

    public PositionElement PositionElement
    {
      get { return _positionElement; }
      set { _positionElement = value; }
    }
    /// <summary>
    /// Get the list of elements used to construct the feature form.
    /// </summary>
    public List<Element> Elements { get { return _elements; } }

    /// <summary>
    /// The step name serves as the element's unique key; an element whose Tag is not a
    /// StepDefinition has none and yields null.
    /// </summary>
    public static String GetUniqueName(Element element)
    {
      if (element.Tag is StepDefinition)
      {
        return ((StepDefinition)element.Tag).Name;
      }
      return null;
    }

    public static bool IsUniqueName(Element element, String name)
    {
      return (element.Tag is StepDefinition) && ((StepDefinition)element.Tag).Name == name;
    }

    /// <summary>
    /// Searches the top-level elements and one level of group children, returning the first element
    /// whose step name matches, or null.
    /// </summary>
    public Element GetElement(String uniqueName)
    {
      foreach (Element element in Elements)
      {
        GroupElement groupElement = element as GroupElement;
        if (groupElement != null)
        {
          foreach (Element subElement in groupElement.ChildElements)
          {
            if (IsUniqueName(subElement, uniqueName))
            {
              return subElement;
            }
          }
        }
        else
        {
          if (IsUniqueName(element, uniqueName))
          {
            return element;
          }
        }
      }
      return null;
    }
    public PositionStatus PositionStatus { get { return _positionStatus; } }

    #region Properties and functions used for position and geometry colleciton

    /// <summary>
    /// Builds the geometry label for the view. A new entity shows COLLECTED or NOT COLLECTED. An
    /// existing entity with valid geometry shows ORIGINAL unless it changed; for example, an entity
    /// whose UpdateStatus is Cloned shows UPDATED even if the collector saw no change. Accuracy
    /// text is filled only for valid geometry.
    /// </summary>
    public void GetGeometryStatus(out String statusText, out String collectedAccuracyText, out Boolean geometryIsValid)
    {
      collectedAccuracyText = String.Empty;
      geometryIsValid = _geometryCollector.GeometryIsValid;
      if (_entity.IsNew)
      {
        statusText = geometryIsValid ? TerraFlexStrings.Collected : TerraFlexStrings.NotCollected;
      }
      else
      {
        // The || is evaluated before ?:, so Updated or Cloned forces true and only other statuses
        // fall back to the collector's change flag.
        Boolean changed = 
          _entity.UpdateStatus == UpdateStatus.Updated ||
          _entity.UpdateStatus == UpdateStatus.Cloned ? 
          true : _geometryCollector.GeometryHasChanged;
        if (geometryIsValid)
        {
          statusText = !changed ? TerraFlexStrings.Original : TerraFlexStrings.Updated;
        }
        else
        {
          statusText = TerraFlexStrings.NotCollected;
        }
      }

      if (geometryIsValid)
      {
        collectedAccuracyText = _geometryCollector.CollectedAccuracyText();
      }
      // The label is upper-cased after it is chosen, so every branch returns capitals.
      statusText = statusText.ToUpper();
    }

    public void EndGeometryCollectorState()
    {
      _geometryCollector.EndState();
    }

    /// <summary>
    /// The required check runs first, so a missing required geometry reports the point, line or
    /// area message instead of the collector's own validation message.
    /// </summary>
    public Boolean ValidateCollectedGeometry(out String errorMessage)
    {
      Boolean isValid = ValidateRequiredGeometry(out errorMessage);
      if (!isValid)
        return isValid;

      return _geometryCollector.ValidateGeometry(out errorMessage);
    }

    /// <summary>
    /// Returns true only for optional geometry with no points; the message is singular for point
    /// geometry and plural for lines and areas.
    /// </summary>
    public Boolean NotRequiredGeometryNotCollected(out String message)
    {
      message = String.Empty;

      if (!_geometryCollector.GeometryIsRequired && _geometryCollector.GeometryPointCount == 0)
      {
        message = _geometryCollector.GeometryType == GeometryType.Point ? TerraFlexStrings.NoPositionCollected : TerraFlexStrings.NoPositionsCollected;
        return true;
      }
      return false;
    }

    #endregion

    /// <summary>
    /// The element's Tag must be an attribute step; otherwise GetAttributeDefinition returns null
    /// and reading its name throws.
    /// </summary>
    public void EntityAndAttributeNameFromElement(Element element, out string entityName, out string attributeName)
    {
      entityName = _entity.Definition.Name;
      AttributeDefinition attributeDef = GetAttributeDefinition(element);
      attributeName = attributeDef.Name;
    }

    /// <summary>
    /// A new feature is cancelled outright, while an existing one only has its changes discarded,
    /// so each case gets its own prompt.
    /// </summary>
    public string GetCancelConfirmationMessage()
    {
      string message;
      if (_isNewFeature)
        message = TerraFlexStrings.CancelFormConfirmation;
      else
        message = TerraFlexStrings.DiscardChangesConfirmation;
      return message;
    }

    #endregion

    #region Properties and functions used to validate an element's value

    /// <summary>
    /// Geometry is checked first, then every top-level element. All messages go into errors, but
    /// only the first failure is scrolled into view, whether that is the position element or the
    /// first element in list order. Returns false if anything failed.
    /// </summary>
    public bool ValidateElementValues(List<string> errors)
    {
      bool allValuesAreValid = true;
      bool scrollElementToViewNotYetDone = true;
      Element errorElement = null;

      string geometryErrorMessage;
      if (!ValidateCollectedGeometry(out geometryErrorMessage))
      {
        errors.Add(geometryErrorMessage);
        allValuesAreValid = false;
        if (_positionElement != null)
        {
          _positionElement.ScrollElementIntoView();
          scrollElementToViewNotYetDone = false;
          _positionElement.InError = true;
        }
      }

      foreach (Element element in _elements)
      {
        // This looks scary - but we want the error element to match what is in the list
        var newErrors = new List<string>();
        // errorElement is shared across iterations and set only on the first failure, so it still
        // points at that element when the one scroll happens.
        if (!ValidateElementValue(element, newErrors, ref errorElement))
        {
          if (scrollElementToViewNotYetDone)
          {
            errorElement.ScrollElementIntoView();
            scrollElementToViewNotYetDone = false;
          }
          errors.AddRange(newErrors);
          allValuesAreValid = false;
        }
      }

      return allValuesAreValid;
    }

    #endregion

    #region Properties and functions used to save feature

    /// <summary>
    /// isDialogOpen is true when the user saves the form and false when SaveSubForms saves a cached
    /// child, whose values were already written when it was parked. The entity is stored, its
    /// parent link and key are updated, its cached children are saved, and the session stops only
    /// at the top level.
    /// </summary>
    public void Save(bool isDialogOpen = true)
    {
      // User has done the save
      Log.Instance.Info("Saving feature");
      if(isDialogOpen)
        SaveValuesToEntity(true);

      // For example, a new inspection opens a sub-inspection and the child is saved before the
      // parent exists in the job. A MemberwiseClone of the child is then parked in _formCache
      // under its entity ID and nothing is stored. As a shallow copy, the clone shares the entity,
      // element list and dictionaries with this instance.
      if (_openForms.Count > 0 && _openForms.Peek()._isNewFeature)
      {
        _formCache[_entity.ID] = (FormViewModel)MemberwiseClone();
        return;
      }

      // A Child work status becomes Changed once the entity is saved through a form.
      if (_entity.WorkStatus == WorkStatus.Child)
      {
        _entity.WorkStatus = WorkStatus.Changed;
      }

      // The parent relationship is created only for forms opened from a parent; the parent is
      // looked up in the current job.
      if (_parentEntityId != Guid.Empty)
      {
        RelationshipDefinition relDef = _dataManager.CurrentProject.GetRelationshipDefinition(_parentRelationshipDefId);
        Entity parentEntity = _dataManager.CurrentJob.GetEntity(_parentEntityId);
        Relationship rel = new Relationship(_dataManager, _dataManager.CurrentJob, relDef);
        rel.Destination = _entity;
        rel.Origin = parentEntity;
        _dataManager.CurrentJob.AddRelationship(rel);
      }

      // This entity is stored before UpdateOriginOfParent, which may copy its key into the parent
      // and store the parent as well.
      _applicationController.StoreEntity(_job, _entity, _isNewFeature);

      UpdateOriginOfParent();

      // Cached children are saved only after this entity has been stored and its key copied.
      SaveSubForms();

      // The session stops only when no form is left on the stack and the save came from the
      // dialog; nested child saves leave it running.
      if (_openForms.Count == 0)
      {
        if (isDialogOpen)
          _applicationController.StopCurrentSession();
      }
    }

    #region Properties and functions used for cancel

    /// <summary>
    /// The auto-field handler and geometry collector are cancelled before the controller cancels
    /// the entity. Cached child forms are not touched here.
    /// </summary>
    public void Cancel()
    {
      Log.Instance.Info("Cancelling feature");
      _autoFieldHandler.Cancel();
      _geometryCollector.Cancel();
      _applicationController.CancelEntity(_entity, _isNewFeature);
    }

    #endregion

    #endregion

    #region Static access functions

    /// <summary>
    /// A Tag that is null or not a StepDefinition yields null; any other step Tag must be an
    /// AttributeStepDefinition.
    /// </summary>
    public static AttributeDefinition GetAttributeDefinition(Element element)
    {
      StepDefinition stepDef = element.Tag as StepDefinition;
      if (stepDef == null)
        return null;
      var attribDef = stepDef as AttributeStepDefinition;
      return attribDef.AttributeDefinition;
    }

    /// <summary>
    /// Returns null for an element whose step is not a measurement step.
    /// </summary>
    public static MeasurementAttributeStepDefinition GetMeasurementAttributeStepDefinition(Element element)
    {
      StepDefinition stepDef = element.Tag as StepDefinition;
      if (stepDef == null)
        return null;
      return stepDef as MeasurementAttributeStepDefinition;
    }

    #endregion

    #region Private functions

    /// <summary>
    /// On the form's save (saveAutoFields) the auto-field handler finishes its fields first, so
    /// their values are stored; opening a sub-inspection leaves them to the form's own save.
    /// </summary>
    private void SaveValuesToEntity(bool saveAutoFields)
    {
      // Make sure we are no longer listening for auto field triggers. Very easy to forget
      // this and it causes huge working of the application because of the running totals we
      // also use.
      _autoFieldHandler.ClearEventHandlers();
      // The change flag is read before End is called. Only a changed geometry and its accuracy
      // overwrite the entity's, so an untouched form keeps the stored geometry.
      EstimatedAccuracy estimatedAccuracy;
      bool changed = _geometryCollector.GeometryHasChanged;
      Geometry geometry = _geometryCollector.End(out estimatedAccuracy);
      if (changed)
      {
        _entity.Geometry = geometry;
        _entity.EstimatedAccuracy = estimatedAccuracy;
      }
      // Auto fields are given the geometry returned by End, whether it changed or not.
      if (saveAutoFields)
        _autoFieldHandler.Save(geometry);
      SaveElementValues();
    }

    /// <summary>
    /// Splits the cache in two. Children of this entity are taken out and saved, and every other
    /// entry is kept, re-keyed by its entity ID. The cache is replaced before the children save, so
    /// each child's own SaveSubForms sees the reduced cache.
    /// </summary>
    private void SaveSubForms()
    {
      var childForms = _formCache.Values.Where(s => s._parentEntityId == _entity.ID).ToList();
      _formCache = _formCache.Values.Where(s => s._parentEntityId != _entity.ID).ToDictionary(s => s._entity.ID);

      foreach (FormViewModel form in childForms)
      {
        form.Save(false);
      }
    }

    /// <summary>
    /// The top of the stack is popped only when it belongs to the same entity, which is a parent
    /// form returning from a child. Otherwise a cached form is returned but left in the cache, so
    /// it is still saved with its parent. Returns null for a fresh form.
    /// </summary>
    private FormViewModel GetInstanceToResume(Guid entityId)
    {
      FormViewModel instanceToResume = null;
      if (_openForms.Count > 0 && _openForms.Peek().Entity.ID == entityId)
        instanceToResume = _openForms.Pop();
      else if (_formCache.ContainsKey(entityId))
        instanceToResume = _formCache[entityId];
      return instanceToResume;
    }

    /// <summary>
    /// A new entity uses the Administrator definition and an existing one the Inspector definition.
    /// A new Subinspection or Feature entity instead gets a clone of the first definition,
    /// relabelled Administrator. Other entities get the first definition of the wanted type, or
    /// null, in which case the form gets no elements.
    /// </summary>
    private FieldActionDefinition FieldActionDefinition
    {
      get
      {
        ReadOnlyCollection<FieldActionDefinition> fieldActionDefinitions = _entity.Definition.GetFieldActionDefinitions(false);
        var fieldActionType = _entity.IsNew ? FieldActionType.Administrator : FieldActionType.Inspector;
        if(Entity.Definition.ApplicationData == "Subinspection" && fieldActionType == FieldActionType.Administrator )
        {
          var administratorDefinition = fieldActionDefinitions[0].Clone();
          administratorDefinition.ActionType = FieldActionType.Administrator;
          return administratorDefinition;
        }
        if (Entity.Definition.ApplicationData == "Feature" && fieldActionType == FieldActionType.Administrator)
        {
          var administratorDefinition = fieldActionDefinitions[0].Clone();
          administratorDefinition.ActionType = FieldActionType.Administrator;
          return administratorDefinition;
        }
        return fieldActionDefinitions.FirstOrDefault(fieldActionDefn => fieldActionDefn.ActionType == fieldActionType);
      }
    }

    /// <summary>
    /// Fails only when the geometry is required and has no points. A geometry type outside point,
    /// line and area leaves the message empty but still returns false.
    /// </summary>
    private Boolean ValidateRequiredGeometry(out String geometryError)
    {
      geometryError = String.Empty;

      if (_geometryCollector.GeometryPointCount == 0 && _geometryCollector.GeometryIsRequired)
      {
        switch (_geometryCollector.GeometryType)
        {
          case GeometryType.Point:
            geometryError = TerraFlexStrings.PointMustBeCollected;
            break;
          case GeometryType.Line:
            geometryError = TerraFlexStrings.LineMustBeCollected;
            break;
          case GeometryType.Area:
            geometryError = TerraFlexStrings.AreaMustBeCollected;
            break;
        }
        return false;
      }
      return true;
    }

    /// <summary>
    /// With no definition the form stays empty. An expression compile failure is only logged, and
    /// elements are still built.
    /// </summary>
    private void CreateElements()
    {
      FieldActionDefinition fieldActionDefinition = FieldActionDefinition;
      if (fieldActionDefinition != null)
      {
        // re-compile expressions
        string error;
        if (!fieldActionDefinition.VerifyAndSetExpressions(out error))
          Log.Instance.ErrorFormat("VerifyAndSetExpressions() failed, {0}", error);

        // delegate work to overloaded function
        CreateElements(fieldActionDefinition);
      }
    }
    /// <summary>
    /// On create, copies the parent's key value into this entity's foreign-key attribute. A
    /// Subinspection takes its parent from the top of the form stack, because that parent may not
    /// be stored yet; an Inspection fetches its parent from the job by ID. An empty parent key
    /// copies nothing.
    /// </summary>
    private void UpdateOriginAttribute()
    {
      FieldActionDefinition actionDef = FieldActionDefinition;
      if (Entity.Definition.ApplicationData == "Subinspection" && _openForms.Count > 0)
      {
        var relDef = _job.Project.GetRelationshipDefinition(_parentRelationshipDefId);
        var parentEntity = _openForms.Peek()._entity;
        AttributeValue attValue = parentEntity.AttributeSet.GetAttribute(relDef.OriginKeyAttributeName);
        if (attValue != null && attValue.GetSafeValue() != null)
        {
          _entity.AttributeSet.GetAttribute(relDef.OriginForeignKeyAttributeName).Value = attValue.Value;
        }
      }
      else if(Entity.Definition.ApplicationData == "Inspection" && _parentEntityId != Guid.Empty)
      {
        var relDef = _job.Project.GetRelationshipDefinition(_parentRelationshipDefId);
        var parentEntity = _dataManager.CurrentJob.GetEntity(_parentEntityId);
        AttributeValue attValue = parentEntity.AttributeSet.GetAttribute(relDef.OriginKeyAttributeName);
        if (attValue != null && attValue.GetSafeValue() != null)
        {
          _entity.AttributeSet.GetAttribute(relDef.OriginForeignKeyAttributeName).Value = attValue.Value;
        }
      }
    }

    /// <summary>
    /// The reverse of UpdateOriginAttribute. When the parent's key is empty and this entity's
    /// foreign key is set, the value is copied back and the parent is stored. It applies only when
    /// there is exactly one origin entity, the parent's type is not itself a relationship
    /// destination, and exactly one relationship definition leads from the parent type to this
    /// type.
    /// </summary>
    private void UpdateOriginOfParent()
    {
      ReadOnlyCollection<Entity> parentEntities = _entity.GetOriginRelatedEntities();
      if (parentEntities.Count != 1)
        return;
      Entity parentEntity = parentEntities[0];
      // Several relationship definitions may share a DestinationID, so the first of each is kept.
      var relDefs = _dataManager.CurrentProject.RelationshipDefinitions.GroupBy(s => s.DestinationID).ToDictionary(g => g.Key, g => g.First());
      // The method returns here when the parent's type is itself the destination of some
      // relationship.
      if (relDefs.ContainsKey(parentEntity.DefinitionID))
        return;
      List<RelationshipDefinition> foundRelDefs = _job.Project.GetRelationshipDefinitions().Where(s => s.OriginID == parentEntity.DefinitionID && s.DestinationID == _entity.DefinitionID).ToList();
      if (foundRelDefs.Count != 1)
        return;
      RelationshipDefinition relDef = foundRelDefs[0];
      AttributeValue parentOriginAtValue = parentEntity.AttributeSet.GetAttribute(relDef.OriginKeyAttributeName);
      AttributeValue thisOriginAtValue = _entity.AttributeSet.GetAttribute(relDef.OriginForeignKeyAttributeName);
      if (parentOriginAtValue.GetSafeValue() == null && thisOriginAtValue.GetSafeValue() != null)
      {
        parentOriginAtValue.Value = thisOriginAtValue.Value;
        _applicationController.StoreEntity(_job, parentEntity, false);
      }
    }

    /// <summary>
    /// Only page views are turned into elements. The result is a flat list of each page followed by
    /// its attribute, relationship and group elements; group children live only in their group's
    /// ChildElements and in _elementDict. All rules are evaluated once everything has been built.
    /// </summary>
    private void CreateElements(FieldActionDefinition fieldActionDefinition)
    {
      // Seperate out the groups so that we can capture the fact there are no attributes within the group
      // as well as capture the attributes in the group.
      foreach (FieldActionView view in fieldActionDefinition.Views)
      {
        if (view.ViewType == FieldActionView.FieldActionViewType.Page)
        {
          var pageElement = _elementFactory.CreatePageElement(view.Name);
          // forceRO takes the page's Collapsed state (DefaultClosed usage) and is passed down as
          // pageIsReadOnly, so every element on a collapsed page is read-only.
          bool forceRO = false;
          if (pageElement != null)
          {
            _elements.Add(pageElement);
            // The view serves as a StepDefinition key, so rule evaluation can reach page elements
            // through _elementDict.
            _elementDict[view] = pageElement;

            // See if the page is visible - view elements can have usage expressions
            // because they can be Attribute Groups.
            AttributeUseValues useValues = GetAttributeUseValues(view);
            pageElement.ReadOnly = useValues.ReadOnly;
            pageElement.Collapsed = useValues.Collapsed;
            pageElement.Required = useValues.Required;
            pageElement.Visible = useValues.Visible; 
            forceRO = useValues.Collapsed;
          }

          // Steps are still built when the factory returns no page element; their ParentElement is
          // then null.
          foreach (var step in view.Steps)
          {
            if (step is AttributeStepDefinition)
            {
              Element element = CreateElement(step, forceRO);
              if (element != null)
              {
                element.ParentElement = pageElement;
                _elements.Add(element);
                _elementDict[step] = element;
              }
            }
            else if (step is RelationshipStepDefinition)
            {
              Element element = CreateElement(step as RelationshipStepDefinition, forceRO);
              if (element != null)
              {
                element.ParentElement = pageElement;
                _elements.Add(element);
                _elementDict[step] = element;
              }
            }
            else if (step is GroupStepDefinition)
            {
              var name = step.Name.ToUpper();
              GroupElement groupElement = _elementFactory.CreateGroupElement(name);
              if (groupElement != null)
              {
                groupElement.ParentElement = pageElement;
                _elements.Add(groupElement);
                _elementDict[step] = groupElement;
              }

              // A group on a collapsed page is hidden.
              GroupStepDefinition groupStepDef = step as GroupStepDefinition;
              AttributeUseValues useValues = GetAttributeUseValues(step);
              useValues.Visible = useValues.Visible && !forceRO;

              // The typed foreach casts each step, so a group may hold only attribute steps; any
              // other step throws InvalidCastException.
              foreach (AttributeStepDefinition attributeStepDef in groupStepDef.Steps)
              {
                var childElement = CreateElement(attributeStepDef, forceRO);
                if (childElement != null)
                {
                  childElement.ParentElement = groupElement;
                  groupElement.ChildElements.Add(childElement);
                  _elementDict[attributeStepDef] = childElement;

                  // A group whose usage is DisabledDisplay hides its children rather than
                  // disabling them.
                  if (useValues.ReadOnly)
                    childElement.Visible = false;
                }
              }
              groupElement.ReadOnly = useValues.ReadOnly;
              groupElement.Collapsed = useValues.Collapsed;
              groupElement.Required = useValues.Required;
              groupElement.Visible = useValues.Visible;
              // Final child visibility is set here: a child shows only when its own usage is
              // visible and the group is visible and not collapsed.
              SetChildElementsVisibility(groupElement);
            }
          }
        }
      }
      // Rules run after all elements exist, because dependency lookups go through _elementDict.
      EvaluateAllRules();
    }

    /// <summary>
    /// Skipped for new features. For existing ones, each top-level element with dependents has its
    /// loaded value put in _editedValues and its dependents re-evaluated, so expressions see the
    /// stored values. The dictionary is then cleared, so loaded values do not count as pending
    /// edits.
    /// </summary>
    private void EvaluateAllRules()
    {
      if (_isNewFeature)
        return;

      foreach (Element element in _elements)
      {
        var stepDef = element.Tag as StepDefinition;
        if (stepDef != null && stepDef.UsageExpressionDependencies.Count > 0)
        {
          AddToEditedValues(element);
          EvaluateRuleForChildElements(stepDef);
        }
      }
      _editedValues.Clear();
    }

    /// <summary>
    /// Recomputes each child from its own usage expression combined with the group's current
    /// Collapsed and Visible state.
    /// </summary>
    private void SetChildElementsVisibility(GroupElement groupElement)
    {
      foreach (Element element in groupElement.ChildElements)
      {
        StepDefinition stepDefinition = (StepDefinition)element.Tag;
        if (stepDefinition != null)
        {
          AttributeUseValues attributeUseValues = GetAttributeUseValues(stepDefinition);
          element.Visible = attributeUseValues.Visible && !groupElement.Collapsed && groupElement.Visible;
        }
      }
    }

    /// <summary>
    /// The element is read-only when its page is or the step's usage value says so.
    /// </summary>
    private Element CreateElement(StepDefinition stepDefinition, bool pageIsReadOnly)
    {
      // The shown value is resolved in priority order: the stored attribute value, then any
      // calculated initial value, then a pending edit. For example, a stored 5 with a value
      // expression giving 7 shows 7, unless an edit of 9 is pending, in which case 9 is shown.
      Element element = null;
      AttributeStepDefinition attributeStepDefinition = stepDefinition as AttributeStepDefinition;
      AttributeDefinition attributeDef = attributeStepDefinition.AttributeDefinition;
      String attributeName = attributeDef.Name;

      try
      {
        // get the initial value for the attribute
        AttributeValue attributeValue = _entity.AttributeSet.GetAttribute(attributeName);
        // An attribute missing from the entity's set is added from its definition, so every built
        // element is backed by an attribute.
        if ( attributeValue == null )
        {
          _entity.AttributeSet.AddAttribute(attributeDef);
          attributeValue = _entity.AttributeSet.GetAttribute(attributeName);
        }
        object value = attributeValue.GetSafeValue();

        // get additional properties
        GetInitialCalculatedValue(attributeStepDefinition, ref value);

        // Pending edits win, which matters when a resumed form rebuilds its elements.
        if (_editedValues.ContainsKey(attributeName))
          value = _editedValues[attributeName];

        int maxLength = attributeDef.EditLength;
        AttributeUseValues useValues = GetAttributeUseValues(stepDefinition);

        // append required marker to label
        string label = attributeDef.AliasName;
        // EvaluateRuleForChildElements adds or removes this two-character " *" marker when the
        // requirement changes.
        if (useValues.Required)
          label += " *";
        // Attributes with a value-list or coded-value domain always become list elements, whatever
        // their edit type.
        if (HasValueDomain(attributeDef))
        {
          List<string> stringValues;
          List<object> values;
          GetDomainValues(attributeDef, out stringValues, out values);

          var allowValuesOutsideRange = false;
          // Only string value lists may accept values outside the list.
          if (attributeDef.EditDomain is ValueListDomain && ((ValueListDomain)attributeDef.EditDomain).AttributeType == AttributeType.String)
          {
            allowValuesOutsideRange = ((ValueListDomain)attributeDef.EditDomain).AllowNonDomainValues;
          }
          // A multi-value attribute holding a single scalar is wrapped in a one-item list so the
          // list element always gets a list.
          if (attributeDef.IsList && value != null && !(value is IList))
          {
            value = new List<object>{value};
          }
          element = _elementFactory.CreateListElement(label, value, stringValues, values, attributeDef.IsList, allowValuesOutsideRange, attributeDef.EditLength);
        }
        else
        {
          switch (attributeDef.EditType)
          {
            case AttributeType.String:
              // There are places where we might set null in the SAL - but we always want
              // it to be a blank string.
              var text = value == null ? string.Empty : (string)value;
              element = _elementFactory.CreateEntryElement(label, text, maxLength);
              break;

            case AttributeType.Integer:
            case AttributeType.Long:
            case AttributeType.Short:
            case AttributeType.Byte:
            case AttributeType.Float:
            case AttributeType.Double:
            case AttributeType.Decimal:
            case AttributeType.SmallInteger:
              // The value is converted to decimal using the current culture. A value that does not
              // convert throws, and the catch below logs it and drops the element.
              decimal? numericValue = value == null ? null : (decimal?)Convert.ChangeType(value, TypeCode.Decimal, CultureInfo.CurrentCulture);
              element = _elementFactory.CreateNumericElement(label, numericValue);
              var unitLabel = EntityLabelHelper.GetUnitLabel(stepDefinition);
              var numeric = element as EntryElement;
              numeric.IsMeasurement = false;
              // Non-measurement numeric steps leave Hint unset. Measurement steps show the unit
              // label as the hint, which validation and GetStorageValue strip from the text before
              // parsing.
              var measurementStep = stepDefinition as MeasurementAttributeStepDefinition;
              if (measurementStep == null) 
                break;
              numeric.Hint = unitLabel;
              numeric.IsMeasurement = true;
              // Only distance and angle measurements set a number format and details here; other
              // measurement types keep only the hint.
              switch (measurementStep.MeasurementType)
              {
                case MeasurementType.Distance:
                  numeric.NumberType = EntryElement.NumericFormat.Distance;
                  numeric.NumericDetails = new DistanceDetails
                  {
                    Units = measurementStep.DistanceUnits,
                    DecimalPlaces = attributeDef.EditScale
                  };
                  break;

                case MeasurementType.Angle:
                  numeric.NumberType = EntryElement.NumericFormat.Angle;
                  numeric.NumericDetails = new AngleDetails
                  {
                    DecimalPlaces = attributeDef.EditScale
                  };
                  break;                  
              }
              break;

            case AttributeType.Boolean:
              bool? editValue = value == null ? (bool?)null : (bool)AttributeDefinition.ConvertValueType(value, AttributeType.Boolean);
              element = _elementFactory.CreateYesNoElement(label, editValue);

              break;

            case AttributeType.Date:
              DateTime? dateValue = null;
              if (value != null)
              {
                // A stored DateTime.MaxValue is shown as the current local time.
                dateValue = Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                if (dateValue == DateTime.MaxValue)
                  dateValue = DateTime.Now;
              }
              element = _elementFactory.CreateDateElement(label, dateValue);
              break;

            case AttributeType.DateTime:
              DateTime? dateTimeValue = null;
              if (value != null)
              {
                dateTimeValue = Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                if (dateTimeValue == DateTime.MaxValue)
                  dateTimeValue = DateTime.Now;
              }
              element = _elementFactory.CreateDateTimeElement(label, dateTimeValue);
            break;

            case AttributeType.Blob:
              // For Blob types we always expect a list of image ElementItems, but for single valued
              // types we expect a single ElementItem, or null.  
              List<ImageElementItem> imageItems = new List<ImageElementItem>();
              // Each item goes through CreateImageElementItem, which may queue a thumbnail
              // download.
              if (value != null)
              {
                if (value is IList)
                {
                  foreach (object item in ((IList)value))
                  {
                    imageItems.Add(CreateImageElementItem(item, false));
                  }
                }
                else
                {
                  imageItems.Add(CreateImageElementItem(value, false));
                }
              }
              element = _elementFactory.CreateImageElement(label, imageItems, attributeDef.IsList);
              break;

            case AttributeType.Signature:
              ImageElementItem signatureItem = null;
              if (value != null)
              {
                // Signatures pass isSignature, so the full image file is used rather than a
                // thumbnail.
                signatureItem = CreateImageElementItem(value, true);
              }
              element = _elementFactory.CreateSignatureElement(label, signatureItem);
              break;

            // No element is created, so the callers skip this step.
            default:
              // element type not supported
              break;
          }
        }

        if (element != null)
        {
          // Tag links the element back to its step; validation, saving, rule evaluation and
          // GetUniqueName all rely on it.
          element.Tag = stepDefinition;
          element.Visible = useValues.Visible;
          element.Required = useValues.Required;
          // A read-only page makes the element read-only whatever its own usage says.
          element.ReadOnly = useValues.ReadOnly || pageIsReadOnly;
          element.ValueChanged += element_ValueChanged;
          element.Activated += OnActivatedChanged;
          element.Deactivated += OnActivatedChanged;

          if (attributeStepDefinition.IsAutoField)
          {
            // The autofield handler would take care of the rest if we could have it but we can't
            // because adding PropertiesChanged to the Entity means it is also kicked of when the Geometry
            // Collector stops and it doesn't need to be.
            _autoFieldHandler.AddAutoField(attributeStepDefinition.AutoFieldType, element, _entity, _isNewFeature);
          }
        }
      }
      catch (Exception e)
      {
        element = null;
        String message = String.Format("Error getting attribute value: Attribute={0}", attributeName);
        Log.Instance.Error(message, e);
      }
      return element;
    }

    /// <summary>
    /// The label is the destination entity's alias. The items come from GetSubinspectionValues:
    /// existing children, cached children and a "new" entry.
    /// </summary>
    private Element CreateElement(RelationshipStepDefinition relationshipStepDefinition, bool pageIsReadOnly)
    {
      Element element = null;


      try
      {
        AttributeUseValues useValues = GetAttributeUseValues(relationshipStepDefinition);

        // append required marker to label
        string label = GetAlias(relationshipStepDefinition);
        if (useValues.Required)
          label += " *";

        List<string> stringValues;
        List<SubInspectionElementItem> objValues;
        GetSubinspectionValues(relationshipStepDefinition, out stringValues, out objValues);
        string valueFormat = TerraFlexStrings.FI_SubInspectionDoneFormat("{0}");
        element = _elementFactory.CreateSubInspectionElement(label, valueFormat, stringValues, objValues);

        if (element != null)
        {
          element.Tag = relationshipStepDefinition;
          element.Visible = useValues.Visible;
          element.Required = useValues.Required;
          element.ReadOnly = useValues.ReadOnly || pageIsReadOnly;
          element.ValueChanged += element_ValueChanged;
          element.Activated += OnActivatedChanged;
          element.Deactivated += OnActivatedChanged;
        }
      }
      catch (Exception e)
      {
        element = null;
        String message = String.Format("Error getting relationship value: Relationship={0}", relationshipStepDefinition.Name);
        Log.Instance.Error(message, e);
      }
      return element;
    }

    /// <summary>
    /// Builds two parallel lists, labels and items, for the sub-inspection picker. Only the first
    /// Inspector definition of the destination type is used. Stored relationships come first, then
    /// unsaved cached children, then a "new" entry with a null relationship. For example, two
    /// stored and one cached child give "Alias 1", "Alias 2", "Alias 3", then the new entry.
    /// </summary>
    private void GetSubinspectionValues(RelationshipStepDefinition step, out List<string> values, out List<SubInspectionElementItem> objValues)
    {
      values = new List<string>();
      objValues = new List<SubInspectionElementItem>();
      string displayName = GetAlias(step);
      RelationshipDefinition relDefn = _entity.Job.Project.GetRelationshipDefinition(step.RelationshipDefinitionID);
      EntityDefinition destEntityDefn = _job.Project.GetEntityDefinition(relDefn.DestinationID);
      ReadOnlyCollection<FieldActionDefinition> fieldActionDefinitions = destEntityDefn.GetFieldActionDefinitions(false);

      foreach (FieldActionDefinition fieldActionDefinition in fieldActionDefinitions)
      {
        if (fieldActionDefinition.ActionType == FieldActionType.Inspector)
        {
          int itemNumber = 1;
          ReadOnlyCollection<Relationship> existingRelationships = _job.GetRelatedOriginsForEntity(_entity.ID);
          foreach (var rel in existingRelationships)
          {
            if (rel.RelationshipDefinition == relDefn)
            {
              values.Add(displayName + " " + (itemNumber++));
              objValues.Add(new SubInspectionElementItem(step, rel));
            }
          }
          // Cached children of this entity through the same relationship definition.
          foreach (var cachedForm in _formCache.Values)
          {
            if (cachedForm._parentRelationshipDefId == relDefn.ID && cachedForm._parentEntityId == _entity.ID)
            {
              values.Add(displayName + " " + (itemNumber++));
              // The relationship for a cached child is built only in memory to carry origin and
              // destination; it is not added to the job.
              var dummyRelationship = new Relationship(_dataManager, _dataManager.CurrentJob, relDefn);
              dummyRelationship.Destination = cachedForm._entity;
              dummyRelationship.Origin = _entity;
              objValues.Add(new SubInspectionElementItem(step, dummyRelationship));
            }
          }
          // We need to make sure that the order of the
          // list in which value and objValue is populated is the
          // same.
          values.Add(TerraFlexStrings.FI_SubInspectionNewFormat(displayName));
          objValues.Add(new SubInspectionElementItem(step, null));
          // Stops after the first Inspector definition so the entries are not added twice.
          break;
        }
      }
    }

    /// <summary>
    /// An item with no URL is local and is blank only if it has no file name. A server item uses
    /// the full image for signatures and the thumbnail otherwise. If that file is missing locally
    /// it is queued for download and marked blank, with the raw value as UserToken so the
    /// completion handler can find the item again.
    /// </summary>
    private ImageElementItem CreateImageElementItem(object imageValue, bool isSignature)
    {
      string fileName;
      bool blank = false;

      ImageAttributeInfo imageInfo = ImageHelper.GetImageAttributeInfo(_entity, imageValue);
      if (String.IsNullOrEmpty(imageInfo.ImageUrl))
      {
        // We are dealing with a recently added item - use it's local file name
        if (String.IsNullOrEmpty(imageInfo.ImageFileName))
        {
          fileName = imageInfo.ImageFileName;
          blank = true; // no file name
        }
        else
        {
          fileName = imageInfo.ImageFileName;
          blank = false;
        }
      }
      else
      {
        // We are dealing with an item from the server - use the name from the thumbnail manifest (/imageid/)
        // if it exists, otherwise use the server file name (/assetImages/name)
        if (isSignature)
          fileName = imageInfo.ImageFileName;
        else
          fileName = imageInfo.ThumbnailImageFileName;
        if (!File.Exists(fileName))
        {
          _imagesToDownload.Add(new FileDownloadInfo()
          {
            UriString = isSignature ? imageInfo.ImageUrl : (imageInfo.ImageUrl + "?Thumbnail=true"),
            FileName = fileName,
            UserToken = imageValue,
          });
          blank = true; // file doesn't exist locally (yet)
        }
      }

      return new ImageElementItem(imageValue, fileName, blank);
    }

    /// <summary>
    /// The calculated value is skipped for entities whose work status is Changed, and for existing
    /// features that are InProgress and no longer Original. Elsewhere, a result that is neither
    /// null nor DBNull replaces the stored value.
    /// </summary>
    private void GetInitialCalculatedValue(AttributeStepDefinition attributeStepDefinition, ref object value)
    {
      bool useInitialCalculatedValue = true;
      if ( Entity.WorkStatus == WorkStatus.Changed )
      {
        useInitialCalculatedValue = false;
      }

      if (Entity.WorkStatus == WorkStatus.InProgress && Entity.UpdateStatus != UpdateStatus.Original && !_isNewFeature)
      {
        useInitialCalculatedValue = false;
      }

      // get value from field action step. Need to use the attribute step's
      // value expression in this case
      if (useInitialCalculatedValue)
      {
        // Use the attribute value expression because in rule expressions you
        // should check that the value is not null before setting it manually.
        var calculatedValue = GetAttributeValue(attributeStepDefinition);
        if (calculatedValue != null && !(calculatedValue is DBNull))
        {
          value = calculatedValue;
        }
      }
    }

    /// <summary>
    /// Returns null for non-attribute steps, for steps with no value expression, for evaluation
    /// errors (which are logged) and for DBNull results.
    /// </summary>
    private object GetAttributeValue(StepDefinition stepDefinition)
    {
      object value = null;
      if (stepDefinition is AttributeStepDefinition)
      {
        AttributeStepDefinition attributeStepDefinition = stepDefinition as AttributeStepDefinition;
        var expression = attributeStepDefinition.ValueExpression;
        if (expression != null)
        {
          FieldActionStepEvaluator evaluator = new FieldActionStepEvaluator(stepDefinition);
          List<string> stepErrors = new List<string>();
          object newValue = evaluator.EvaluateValueExpression(_entity, _editedValues, stepErrors);
          if (stepErrors.Count > 0)
          {
            string errors = stepErrors.Aggregate((i, j) => i + "\r\n" + j);
            Log.Instance.ErrorFormat("StepLogic.Execute() returned errors: {0}", errors);
          }
          else if (!(newValue is DBNull))
          {
            value = newValue;
          }
        }
      }
      return value;
    }

    /// <summary>
    /// Steps that are not attribute steps default to EditOnly. A usage expression, if present,
    /// replaces the attribute use, but Required stays true when the definition says RequiredEdit.
    /// For example, a RequiredEdit attribute whose expression returns Hidden gives Visible false
    /// and Required true.
    /// </summary>
    private AttributeUseValues GetAttributeUseValues(StepDefinition stepDefinition)
    {
      AttributeUseValues useValues = new AttributeUseValues();
      AttributeUse attributeUse = AttributeUse.EditOnly;
      AttributeStepDefinition attributeStepDefinition = stepDefinition as AttributeStepDefinition;
      if (attributeStepDefinition != null)
      {
        attributeUse = attributeStepDefinition.AttributeDefinition.EditUse;
      }
      bool required = attributeUse == AttributeUse.RequiredEdit;

      if (!string.IsNullOrEmpty(stepDefinition.UsageExpression.Text))
      {
        FieldActionStepEvaluator evaluator = new FieldActionStepEvaluator(stepDefinition);
        List<string> stepErrors = new List<string>();
        attributeUse = evaluator.EvaluateUsageExpression(_entity, _editedValues, stepErrors);
        if (stepErrors.Count > 1)
        {
          string errors = stepErrors.Aggregate((i, j) => i + "\r\n" + j);
          Log.Instance.ErrorFormat("StepLogic.Execute() returned errors: {0}", errors);
        }
      }

      useValues.Visible = attributeUse != AttributeUse.Hidden;
      useValues.Required = attributeUse == AttributeUse.RequiredEdit ? true : required;
      useValues.ReadOnly = attributeUse == AttributeUse.DisabledDisplay;
      useValues.Collapsed = attributeUse == AttributeUse.DefaultClosed;
      return useValues;
    }

    /// <summary>
    /// Only top-level elements are reset; group children keep their Active state.
    /// </summary>
    public void SetAllElementsInactive()
    {
      foreach (Element element in _elements)
      {
        element.Active = false;
      }
    }

    /// <summary>
    /// Hidden and read-only elements always pass. A group validates each child, marks each child's
    /// InError, and clears its own flag. A leaf that fails is marked and, if none has been recorded
    /// yet, becomes elementInError.
    /// </summary>
    private Boolean ValidateElementValue(Element element, List<string> errors, ref Element elementInError)
    {
      if (!element.Visible || element.ReadOnly)
      {
        return true;
      }

      GroupElement groupElement = element as GroupElement;
      if (groupElement != null)
      {
        bool valid = true;
        foreach (Element child in groupElement.ChildElements)
        {
          if (!ValidateElementValue(child, errors, ref elementInError))
          {
            child.InError = true;
            valid = false;
          }
          else
          {
            child.InError = false;
          }
        }
        element.InError = false;
        return valid;
      }

      // && binds tighter than ||, so each line tests the type before validating. Elements of other
      // types, such as sub-inspection and page elements, match no line and pass.
      if (element is EntryElement && !ValidateEntryElementValue((EntryElement)element, errors) ||
          element is DateElement && !ValidateDateElementValue((DateElement)element, errors) ||
          element is ImageElement && !ValidateImageElementValue((ImageElement)element, errors) ||
          element is SignatureElement && !ValidateSignatureElementValue((SignatureElement)element, errors) ||
          element is YesNoElement && !ValidateYesNoElementValue((YesNoElement)element, errors) ||
          element is ListElement && !ValidateListElementValue((ListElement)element, errors))
      {
        element.InError = true;
        if (elementInError == null)
        {
          elementInError = element;
        }
        return false;
      }

      element.InError = false;
      return true;
    }

    /// <summary>
    /// The file is moved, not copied, into the binary-objects folder before it is registered. If
    /// the source file is missing, an alert is shown and the item keeps a null Value and its old
    /// file name.
    /// </summary>
    private void AddItemToBinaryObjects(ImageElementItem item)
    {
      // At the end of the day, what matters to us is that we add the file to the MBO store and give you back
      // that object.  BUT - we need to keep the old file around for the thumbnail in order for the thumbnail
      // manifest file to be built properly.
      string newFileName = Path.Combine(_applicationController.BinaryObjectsFolder, Path.GetFileName(item.FileName));
      try
      {
        File.Move(item.FileName, newFileName);
      }
      catch (FileNotFoundException fe)
      {
        Log.Instance.Error("Attempted to move non existant file in AddItemToBinaryObjects", fe);
        var message = TerraFlexStrings.FileDoesNotExistFormat(item.FileName);
        AlertService.Show(TerraFlexStrings.FileSaveError, message);
        return;
      }
      item.FileName = newFileName;

      // This creates the MBO, but in our case it doesn't copy the file because we already put it in the correct place up there.
      // So we're pulling the file in, we create the MBO, which won't be found (but will talk to the cache manager to create the file).
      item.Value = _binaryObjectHandler.AddNewBinaryObject(_job.ID.ToString(), _job.CurrentSession.ID.ToString(), item.FileName);
    }

    /// <summary>
    /// Pages hold no values and are skipped. Group children are saved one level deep.
    /// </summary>
    public void SaveElementValues()
    {
      // save values to attribute set
      foreach (Element element in _elements)
      {
        if( element is PageElement )
          continue;
        GroupElement groupElement = element as GroupElement;
        if (groupElement != null)
        {
          foreach (Element childElement in groupElement.ChildElements)
          {
            SaveElementValue(childElement);
          }
        }
        else
        {
          SaveElementValue(element);
        }
      }
    }

    /// <summary>
    /// Sub-inspection elements hold relationships, not attribute values. A hidden or read-only
    /// element clears its attribute to DBNull on a new feature, but leaves the stored value alone
    /// on an existing one.
    /// </summary>
    private void SaveElementValue(Element element)
    {
      if(element is SubInspectionElement)
        return;

      AttributeSet attributeSet = _entity.AttributeSet;
      AttributeDefinition attributeDef = GetAttributeDefinition(element);
      if (attributeDef == null)
        return;
      String attributeName = attributeDef.Name;
      object value = element.Value;

      if (element.ReadOnly || !element.Visible)
      {
        if (IsNewFeature)
        {
          attributeSet.GetAttribute(attributeName).Value = DBNull.Value;
        }
        return;
      }

      if (element is ImageElement)
      {
        ImageElement imageElement = (ImageElement)element;
        List<object> imageValues = new List<object>();
        foreach (var item in imageElement.Items)
        {
          // A null Value marks an item added in this session; the file is moved and registered so
          // it has a value to store.
          if (item.Value == null) // this is a new item
          {
            AddItemToBinaryObjects(item);
          }
          imageValues.Add(item.Value);
        }
        // No items stores null, which GetStorageValue turns into DBNull. A list attribute stores
        // every value; a single-valued attribute stores only the first.
        if (imageValues.Count == 0)
        {
          value = null;
        }
        else if (attributeDef.IsList)
        {
          value = imageValues;
        }
        else
        {
          value = imageValues[0];
        }
      }
      else if (element is SignatureElement)
      {
        SignatureElement signatureElement = (SignatureElement)element;
        ImageElementItem item = signatureElement.Item;
        if (item != null && item.Value == null) // this is a new item
        {
          AddItemToBinaryObjects(item);
        }
        value = item == null ? null : item.Value;
      }

      // A conversion or assignment failure is only logged, and the attribute keeps its previous
      // value.
      try
      {
        attributeSet.GetAttribute(attributeName).Value = GetStorageValue(element, attributeDef, value);
      }
      catch (Exception e)
      {
        string message = string.Format("Error setting attribute value: Attribute={0}, Value={1}", attributeName, value);
        Log.Instance.Error(message, e);
      }
    }

    /// <summary>
    /// Prepares an element value for the attribute set. Null or empty text becomes DBNull. Numeric
    /// text has the unit hint removed, so with hint "m" the text "12.5 m" becomes "12.5". List
    /// attributes are returned as they are; everything else is converted to the storage type.
    /// </summary>
    private object GetStorageValue(Element element, AttributeDefinition attributeDefinition, object value)
    {
      switch (attributeDefinition.StorageType)
      {
        case AttributeType.Integer:
        case AttributeType.Long:
        case AttributeType.Short:
        case AttributeType.Byte:
        case AttributeType.Float:
        case AttributeType.Double:
        case AttributeType.Decimal:
        case AttributeType.SmallInteger:
          // This static converter setting affects every later AttributeDefinition conversion, not
          // just this call.
          AttributeDefinition.ValueConverterCultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;
          if (value == null)
          {
            value = DBNull.Value;
          }
          else if (value is string)
          {
            // Strip unit label text from numeric value
            var entry = (EntryElement)element;
            // For numeric storage types, a string value is cast to EntryElement, so it must come
            // from an entry element.
            if (string.IsNullOrEmpty((string)value))
            {
              value = DBNull.Value;
            }
            else if (entry.EntryType == EntryElement.Type.Numeric && entry.Hint != null)
            {
              value = ((string)value).Replace(entry.Hint, "").Trim();
            }            
          }
          break;

        default:
          if (value == null || value is string && string.IsNullOrEmpty((string)value))
          {
            value = DBNull.Value;
          }
          break;
      }

      if (attributeDefinition.IsList)
      {
        return value;
      }

      return AttributeDefinition.ConvertValueType(value, attributeDefinition.StorageType);
    }

    /// <summary>
    /// Only value-list and coded-value domains produce list elements; range domains keep a normal
    /// entry and are checked during validation.
    /// </summary>
    private bool HasValueDomain(AttributeDefinition attributeDefinition)
    {
      if (attributeDefinition.EditDomain == null)
      {
        return false;
      }

      switch (attributeDefinition.EditDomain.DomainType)
      {
        case DomainType.ValueList:
        case DomainType.CodedValue:
          return true;

        default:
          return false;
      }
    }

    /// <summary>
    /// The two lists correspond by index. A value list shows each value's text, while a coded-value
    /// domain shows the description and stores the code.
    /// </summary>
    private void GetDomainValues(AttributeDefinition attributeDefinition, out List<string> stringValues, out List<object> values)
    {
      stringValues = new List<string>();
      values = new List<object>();

      if (attributeDefinition.EditDomain != null)
      {
        switch (attributeDefinition.EditDomain.DomainType)
        {
          case DomainType.ValueList:
            ValueListDomain valueListDomain = (ValueListDomain)attributeDefinition.EditDomain;
            foreach (object value in valueListDomain.ValueList)
            {
              stringValues.Add(value.ToString());
              values.Add(value);
            }
            break;

          case DomainType.CodedValue:
            CodedValueDomain codedValueDomain = (CodedValueDomain)attributeDefinition.EditDomain;
            foreach (CodedValue codedValue in codedValueDomain.CodedValues)
            {
              stringValues.Add(codedValue.Description);
              values.Add(codedValue.Value);
            }
            break;
        }
      }
    }

    /// <summary>
    /// Validates the text as typed. An empty required value fails. A numeric value has its hint
    /// removed, must parse, and is rounded to the edit scale and written back. The text is then
    /// checked against any range domain and against the maximum length.
    /// </summary>
    private bool ValidateEntryElementValue(EntryElement entryElement, List<string> errors)
    {
      // get attribute definition for element
      AttributeDefinition attributeDef = GetAttributeDefinition(entryElement);
      string enteredValue = entryElement.ControlText;

      // check required (not required checked by other methods now)
      if (string.IsNullOrEmpty(enteredValue))
      {
        if (!entryElement.Required)
          return true;
        errors.Add(TerraFlexStrings.ValueIsRequiredFormat(attributeDef.AliasName));
        return false;
      }

      if (IsNumeric(attributeDef))
      {
        if (entryElement.Hint != null)
        {
          switch (entryElement.NumberType)
          {
            case EntryElement.NumericFormat.Distance:
              enteredValue = enteredValue.Replace(entryElement.Hint, "").Trim();
              break;
            case EntryElement.NumericFormat.Angle:
              // Angle hints are trimmed before removal.
              enteredValue = enteredValue.Replace(entryElement.Hint.Trim(), "").Trim();
              break;
          }
        }

        // Parsing may shorten the text by rounding, so StringValue is set to the rewritten text.
        if (!ValidateNumericValue(ref enteredValue, attributeDef, errors))
        {
          return false;
        }
        // Synchronize with already properly formatted value
        entryElement.StringValue = enteredValue;
      }

      RangeDomain rangeDomain = attributeDef.EditDomain as RangeDomain;
      if (rangeDomain != null)
      {
        string errorMessage = null;
        if (!rangeDomain.IsValid(enteredValue, out errorMessage))
        {
          errors.Add(TerraFlexStrings.CompoundErrorFormat(attributeDef.AliasName, errorMessage));
          return false;
        }
      }

      // check max length
      if (attributeDef.EditLength > 0 && enteredValue.Length > attributeDef.EditLength)
      {
        errors.Add(TerraFlexStrings.MaximumLengthExceededFormat(attributeDef.AliasName));
        return false;
      }
      return true;
    }
    /// <summary>
    /// An empty date fails only when required; a value must fall within any range domain.
    /// </summary>
    private bool ValidateDateElementValue(DateElement dateElement, List<string> errors)
    {
      AttributeDefinition attributeDef = GetAttributeDefinition(dateElement);
      DateTime? enteredValue = dateElement.DateTimeValue;
      if (!enteredValue.HasValue)
      {
        if (!dateElement.Required)
          return true;
        errors.Add(TerraFlexStrings.ValueIsRequiredFormat(attributeDef.AliasName));
        return false;
      }
      DateTime value = enteredValue.Value;
      RangeDomain rangeDomain = attributeDef.EditDomain as RangeDomain;
      string errorMessage = null;
      if (rangeDomain != null && !rangeDomain.IsValid(value, out errorMessage))
      {
        errors.Add(TerraFlexStrings.CompoundErrorFormat(attributeDef.AliasName, errorMessage));
        return false;
      }
      return true;
    }

    /// <summary>
    /// Image, signature and yes/no elements can fail only by being required and empty.
    /// </summary>
    private bool ValidateImageElementValue(ImageElement imageElement, List<string> errors)
    {
      if (imageElement.Required && imageElement.Items.Count == 0)
      {
        AttributeDefinition attributeDef = GetAttributeDefinition(imageElement);
        errors.Add(TerraFlexStrings.ValueIsRequiredFormat(attributeDef.AliasName));
        return false;
      }
      return true;
    }

    private bool ValidateSignatureElementValue(SignatureElement signatureElement, List<string> errors)
    {
      if (signatureElement.Required && signatureElement.Item == null)
      {
        AttributeDefinition attributeDef = GetAttributeDefinition(signatureElement);
        errors.Add(TerraFlexStrings.ValueIsRequiredFormat(attributeDef.AliasName));
        return false;
      }
      return true;
    }

    private bool ValidateYesNoElementValue(YesNoElement yesNoElement, List<string> errors)
    {
      if (yesNoElement.Required && yesNoElement.Value == null)
      {
        AttributeDefinition attributeDef = GetAttributeDefinition(yesNoElement);
        errors.Add(TerraFlexStrings.ValueIsRequiredFormat(attributeDef.AliasName));
        return false;
      }
      return true;
    }

    /// <summary>
    /// Only lists that accept values outside the domain get their text checked as a number; chosen
    /// domain values always pass.
    /// </summary>
    private bool ValidateListElementValue(ListElement listElement, List<string> errors)
    {
      // get attribute definition for element
      AttributeDefinition attributeDef = GetAttributeDefinition(listElement);
      string enteredValue = listElement.StringValue;

      // check required (not required checked by other methods now)
      if (string.IsNullOrEmpty(enteredValue))
      {
        if (!listElement.Required)
          return true;
        errors.Add(TerraFlexStrings.ValueIsRequiredFormat(attributeDef.AliasName));
        return false;
      }

      if (AllowsNonDomainValues(attributeDef) && IsNumeric(attributeDef))
      {
        if (!ValidateNumericValue(ref enteredValue, attributeDef, errors))
        {
          return false;
        }
        // Synchronize with already properly formatted value
        listElement.StringValue = enteredValue;
      }

      return true;
    }

    private bool AllowsNonDomainValues(AttributeDefinition attributeDefinition)
    {
      if (attributeDefinition.EditDomain is ValueListDomain)
      {
        ValueListDomain schemaDomain = (ValueListDomain)attributeDefinition.EditDomain;
        return schemaDomain.AllowNonDomainValues;
      }

      return false;
    }

    private bool IsNumeric(AttributeDefinition attributeDefinition)
    {
      return AttributeDefinition.GenericType(attributeDefinition.EditType) == AttributeType.Integer;
    }

    /// <summary>
    /// The parse only checks that the text converts; its result is discarded. Then, when there are
    /// more digits after the culture's decimal separator than EditScale allows, the text is rounded
    /// away from zero. For example, with EditScale 2, "3.14159" becomes "3.14" and "2.345" becomes
    /// "2.35".
    /// </summary>
    private bool ValidateNumericValue(ref string value, AttributeDefinition attributeDefinition, List<string> errors)
    {
      // Just use current culture to convert; no special culture functionality for now
      try
      {
        if (attributeDefinition.EditType == AttributeType.Decimal)
          Convert.ToDecimal(value, System.Threading.Thread.CurrentThread.CurrentCulture);
        else if (attributeDefinition.EditType == AttributeType.Double)
          Convert.ToDouble(value, System.Threading.Thread.CurrentThread.CurrentCulture);
        else if (attributeDefinition.EditType == AttributeType.Float)
          Convert.ToSingle(value, System.Threading.Thread.CurrentThread.CurrentCulture);
        else if (attributeDefinition.EditType == AttributeType.SmallInteger)
          Convert.ToInt32(value);
        else if (attributeDefinition.EditType == AttributeType.Integer)
          Convert.ToInt32(value, System.Threading.Thread.CurrentThread.CurrentCulture);
        else if (attributeDefinition.EditType == AttributeType.Long)
          Convert.ToInt64(value, System.Threading.Thread.CurrentThread.CurrentCulture);
        else if (attributeDefinition.EditType == AttributeType.Short)
          Convert.ToInt16(value, System.Threading.Thread.CurrentThread.CurrentCulture);
        else if (attributeDefinition.EditType == AttributeType.Byte)
          Convert.ToByte(value, System.Threading.Thread.CurrentThread.CurrentCulture);
      }
      catch (Exception)
      {
        errors.Add(TerraFlexStrings.NotAValidNumberFormat(attributeDefinition.AliasName));
        return false;
      }

      int decPos = value.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, StringComparison.CurrentCulture);
      // Look forward to find the number of decimal place, not count the decimal point, that's why decPos+1
      int inputPlacesCount = decPos == -1 ? 0 : value.Substring(decPos + 1).Length;
      if (inputPlacesCount > attributeDefinition.EditScale)
      {
        var v = Convert.ToDecimal(value);
        v = Math.Round(v, attributeDefinition.EditScale, MidpointRounding.AwayFromZero);
        // v.ToString() could give scientific notation if value given is too big/small
        value = v.ToString();
      }

      return true;
    }

    #endregion

    #region Properties and functions from IChangeTracking

    /// <summary>
    /// Auto-field updates do not count as changes.
    /// </summary>
    public bool HasChanges { get { return _valuesChangedDueToUserAction || _geometryCollector.GeometryHasChangedDueToUserAction; } }

    #endregion

    #region Properties and functions supporting rule evaluation

    /// <summary>
    /// Re-applies the usage expressions of every step that depends on the changed step. Each
    /// dependent gets new Required and ReadOnly values, and is hidden if its parent is read-only.
    /// Groups and pages update their collapse state and their children's visibility, and the
    /// required marker is added to or removed from the caption. Each of the three view events is
    /// raised at most once per call, after every dependent has been processed.
    /// </summary>
    private void EvaluateRuleForChildElements(StepDefinition stepDefinition)
    {
      if (stepDefinition.UsageExpressionDependencies.Count == 0)
      {
        return;
      }

      var visibilityChanged = false;
      var roChanged = false;
      var collapsedChanged = false;

      foreach (StepDefinition step in stepDefinition.UsageExpressionDependencies)
      {
        // Every dependency must have an element in _elementDict; a missing one throws
        // KeyNotFoundException.
        Element stepElement = _elementDict[step];        
        bool visible = stepElement.Visible;
        bool required = stepElement.Required;
        bool readOnly = stepElement.ReadOnly;
        bool collapsed = stepElement.Collapsed;
        AttributeUseValues newUseValues = GetAttributeUseValues(step);
        stepElement.Required = newUseValues.Required;
        stepElement.ReadOnly = newUseValues.ReadOnly;
        if (stepElement.ParentElement != null)
        {
          // A dependent inside a read-only parent stays hidden whatever its own usage says.
          stepElement.Visible = newUseValues.Visible && !stepElement.ParentElement.ReadOnly;
        }
        else
        {
          stepElement.Visible = newUseValues.Visible;
        }
        GroupElement groupElement = stepElement as GroupElement;
        if(groupElement != null)
        {
          stepElement.Collapsed = newUseValues.Collapsed;
          SetChildElementsVisibility(groupElement);
        }

        PageElement tempPage = stepElement as PageElement;
        if (tempPage != null)
        {
          tempPage.Collapsed = newUseValues.Collapsed;
        }

        string origCaption = stepElement.Caption;
        if (required || stepElement.Required)
        {
          // Required col values can go to a state of RO and invalid, recheck
          if (stepElement.ReadOnly && stepElement.InError)
          {
            var errors = new List<string>();
            Element dummy = null;
            stepElement.InError = !ValidateElementValue(stepElement, errors, ref dummy);
          }
        }
        // For example, "Depth" becomes "Depth *"; when the requirement drops, the last two
        // characters are removed.
        if (!required && stepElement.Required)
        {
          stepElement.Caption = origCaption + " *";
        }
        else if (required && !stepElement.Required)
        {
          stepElement.Caption = origCaption.Substring(0, origCaption.Length-2);
        }

        if (visible != stepElement.Visible)
        {
          visibilityChanged = true;
        }
        if (readOnly != stepElement.ReadOnly)
        {
          roChanged = true;
          // A read-only change on a group or page also changes what its children show, so the
          // visibility event fires too.
          if (stepElement is GroupElement)
          {
            visibilityChanged = true;
          }
          else
          {
            var pageElement = stepElement as PageElement;
            if (pageElement != null)
            {
              SetPageChildElementsVisibility(pageElement);
              visibilityChanged = true;
            }
          }
        }
        if (collapsed != stepElement.Collapsed)
        {
          collapsedChanged = true;
          if (stepElement is GroupElement)
          {
            visibilityChanged = true;
          }
          else
          {
            var pageElement = stepElement as PageElement;
            if (pageElement != null)
            {
              SetPageChildElementsVisibility(pageElement);
              visibilityChanged = true;
            }
          }
        }
      }
      if (visibilityChanged && ElementVisibilityChanged != null)
      {
        ElementVisibilityChanged(this, EventArgs.Empty);
      }

      if (roChanged && ElementReadOnlyChanged != null)
      {
        ElementReadOnlyChanged(this, EventArgs.Empty);
      }

      if (collapsedChanged && ElementCollapsedChanged != null)
      {
        ElementCollapsedChanged(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Page children are matched by PageIndex among the top-level elements. A collapsed page hides
    /// them, and groups then recompute their own children.
    /// </summary>
    private void SetPageChildElementsVisibility(PageElement pageElement)
    {
      foreach (var childElement in Elements)
      {
        if (!(childElement is PageElement) && childElement.PageIndex == pageElement.PageIndex)
        {
          childElement.Visible = !pageElement.Collapsed;
          GroupElement groupElement = childElement as GroupElement;
          if (groupElement != null)
          {
            SetChildElementsVisibility(groupElement);            
          }
        }
      }
    }

    /// <summary>
    /// Selecting a sub-inspection entry opens a child form, unless it comes from the element whose
    /// form is already open. Any other edit is recorded in _editedValues, counts as a user change
    /// unless it is an auto field, and re-evaluates the dependent steps.
    /// </summary>
    private void element_ValueChanged(object sender, EventArgs e)
    {
      Element element = (Element)sender;
      StepDefinition stepDefn = (StepDefinition)element.Tag;

      if (element is SubInspectionElement)
      {
        if (element != _lastOpenedSubInspectionElement)
        {
          OpenSubInspection(element as SubInspectionElement);
        }
        return;
      }

      AddToEditedValues(element);
      
      var stepAttrib = stepDefn as AttributeStepDefinition;
      var isAutoField = stepAttrib != null && stepAttrib.IsAutoField;
      if (!isAutoField)
      {
        _valuesChangedDueToUserAction = true;
      }

      EvaluateRuleForChildElements(stepDefn);
    }

    /// <summary>
    /// Signatures contribute their item and images their item list, or null when empty; other
    /// elements contribute Value. The value is converted to its storage form, and on conversion
    /// failure the unconverted value is kept. Returns false for elements without an attribute
    /// definition.
    /// </summary>
    private bool AddToEditedValues(Element element)
    {
      StepDefinition stepDefn = (StepDefinition)element.Tag;

      object elementValue;
      if (element is SignatureElement)
      {
        elementValue = ((SignatureElement)element).Item;
      }
      else if (element is ImageElement)
      {
        var items = ((ImageElement) element).Items;
        elementValue = items.Count > 0 ? items : null;
      }
      else
      {
        elementValue = element.Value;
      }

      // save values to attribute set
      AttributeDefinition attributeDef = GetAttributeDefinition(element);
      if (attributeDef == null)
        return false;
      String attributeName = attributeDef.Name;

      try
      {
        elementValue = GetStorageValue(element, attributeDef, elementValue);
      }
      catch (Exception e)
      {
        String message = String.Format("Error setting attribute value: Attribute={0}, Value={1}", attributeName, elementValue);
        Log.Instance.Error(message, e);
      }

      _editedValues[stepDefn.Name] = elementValue;
      return true;
    }
    /// <summary>
    /// Validates on activation and deactivation only to refresh InError; the messages are
    /// discarded.
    /// </summary>
    private void OnActivatedChanged(object sender, EventArgs e)
    {
      Element element = (Element)sender;
      var errors = new List<string>();
      Element dummy = null;
      ValidateElementValue(element, errors, ref dummy);
    }

    #endregion

    #region Properties and functions involved with position

    /// <summary>
    /// Replaces the status object rather than updating it, so the view should read PositionStatus
    /// again when the event fires.
    /// </summary>
    private void UpdatePositionStatus()
    {
      _positionStatus = PositionStatus.GetPositionStatus(_positionSource, _geometryCollector.RequiredAccuracy, _settingsManager.UnitSystem, _settingsManager.MobileConfigurationID.HasValue);
      if (PositionStatusChanged != null)
      {
        PositionStatusChanged(this, EventArgs.Empty);
      }
    }

    #endregion

    #region Event handler functions

    /// <summary>
    /// Moves both handlers from the old source to the new one, then refreshes the status.
    /// </summary>
    private void applicationController_PositionSourceChanged(object sender, EventArgs e)
    {
      _positionSource.NewPosition -= positionSource_NewPosition;
      _positionSource.ReceivingPositionsChanged -= positionSource_ReceivingPositionsChanged;
      _positionSource = _applicationController.PositionSource;
      _positionSource.NewPosition += positionSource_NewPosition;
      _positionSource.ReceivingPositionsChanged += positionSource_ReceivingPositionsChanged;
      UpdatePositionStatus();
    }

    private void positionSource_NewPosition(GnssPosition position)
    {
      UpdatePositionStatus();
    }

    private void positionSource_ReceivingPositionsChanged(bool receivingPositions)
    {
      UpdatePositionStatus();
    }

    /// <summary>
    /// The download completion is marshalled to the main thread before elements are touched. Each
    /// item is matched by comparing its Value with the UserToken queued in CreateImageElementItem;
    /// the first image match ends the search within that element, while a signature match ends the
    /// whole search.
    /// </summary>
    private void syncManager_ImageDownloadCompleted(FileDownloadInfo info)
    {
      Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
      {
        foreach (var element in _elementDict.Values)
        {
          // Our new thumbnail manifests point us a local files.
          ImageElement imageElement = element as ImageElement;
          if (imageElement != null)
          {
            foreach (var item in imageElement.Items)
            {
              if (item.Value == info.UserToken)
              {
                item.FileName = info.FileName;
                item.ImageNeedsDownloading = false;
                imageElement.RaiseImageDownloaded(item);
                break;
              }
            }
          }

          // Our new thumbnail manifests point us a local files.
          SignatureElement signatureElement = element as SignatureElement;
          if (signatureElement != null && signatureElement.Item != null && signatureElement.Item.Value == info.UserToken)
          {
            signatureElement.Item.FileName = info.FileName;
            signatureElement.Item.ImageNeedsDownloading = false;
            signatureElement.RaiseImageDownloaded();
            break;
          }
        }
      });
    }
    #endregion

    /// <summary>
    /// Writes the current values into the entity without finishing auto fields, which also ends
    /// geometry collection. It then leaves this form as the only entry on the stack and navigates
    /// to a create view for the "new" entry (null relationship) or to an edit view for an existing
    /// child.
    /// </summary>
    private void OpenSubInspection(SubInspectionElement subInspectionElement)
    {
      var value = subInspectionElement.Value as SubInspectionElementItem;
      if (value == null)
        return;
      var step = value.Step as RelationshipStepDefinition;
      var relDefn = _job.Project.GetRelationshipDefinition(step.RelationshipDefinitionID);
      SaveValuesToEntity(false);
      _lastOpenedSubInspectionElement = subInspectionElement;
      _openForms.Clear();
      _openForms.Push(this);
      if (value.Relationship == null)
        ViewNavigator.ShowSubInspectionCreate(relDefn.DestinationID,_entity.ID, relDefn.ID);
      else
      {
        var relationship = (Relationship)value.Relationship;
        ViewNavigator.ShowSubInspectionEdit(relationship.DestinationID);
      }
    }

    /// <summary>
    /// Rebuilds the picker so a newly cached or stored child appears. The handler is detached
    /// during ResetValues so the reset does not open another form. Geometry collection restarts
    /// from the entity, because opening the child ended it, and the stack is cleared.
    /// </summary>
    public void OnSubInspectionClosed(Entity changedEntity)
    {
      var value = _lastOpenedSubInspectionElement.Value as SubInspectionElementItem;
      if (value == null)
        return;
      var step = value.Step as RelationshipStepDefinition;
      List<string> values;
      List<SubInspectionElementItem> objValues;
      GetSubinspectionValues(step, out values, out objValues);
      _lastOpenedSubInspectionElement.ValueChanged -= element_ValueChanged;
      _lastOpenedSubInspectionElement.ResetValues(values, objValues);
      _lastOpenedSubInspectionElement.ValueChanged += element_ValueChanged;
      _geometryCollector.StartGeometryCollection(_entity.Geometry, _entity.Definition, _entity.EstimatedAccuracy);
      _lastOpenedSubInspectionElement = null;
      _openForms.Clear();
    }

    private string GetAlias(RelationshipStepDefinition stepDef)
    {
      RelationshipDefinition relDefn = _job.Project.GetRelationshipDefinition(stepDef.RelationshipDefinitionID);
      EntityDefinition destEntityDefn = _job.Project.GetEntityDefinition(relDefn.DestinationID);
      return EntityLabelHelper.GetAliasName(destEntityDefn, false);
    }

    /// <summary>
    /// A child form that closes notifies the parent on the stack. A top-level close, with the stack
    /// empty, clears the cache, dropping any children that were never saved with a parent.
    /// </summary>
    public void Close()
    {
      ViewNavigator.GoBack();
      if(_openForms.Count > 0)
      {
        if(_openForms.Peek()!=this)
        {
          _openForms.Peek().OnSubInspectionClosed(_entity);
        }
      }
      else
      {
        _formCache.Clear();
      }
    }

    /// <summary>
    /// Static, so shared by all instances: the stack holds the parent form while a child is open,
    /// and the cache holds children saved before their parent was stored.
    /// </summary>
    private static Stack<FormViewModel> _openForms = new Stack<FormViewModel>();
    private static Dictionary<Guid, FormViewModel> _formCache = new Dictionary<Guid, FormViewModel>();

    /// <summary>
    /// Formats the number using the entry's details type (distance, angle or area). Non-entry
    /// elements and details of other types leave the value unchanged.
    /// </summary>
    public static void UpdateNumericEntryValue(Element element, double value)
    {
      var numericEntry = element as EntryElement;
      if (numericEntry == null)
          return;
      var distDetails = numericEntry.NumericDetails as DistanceDetails;
      if (distDetails != null)
      {
        numericEntry.Value = DistanceConverter.Format(value, distDetails.Units, distDetails.DecimalPlaces, true, true);
      }
      var angleDetails = numericEntry.NumericDetails as AngleDetails;
      if (angleDetails != null)
      {
        numericEntry.Value = AngleConverter.Format(value, AngleConverter.AngleFormatOption.Seconds, angleDetails.DecimalPlaces, true, false);
      }
      var areaDetails = numericEntry.NumericDetails as AreaDetails;
      if (areaDetails != null)
      {
        numericEntry.Value = AreaConverter.Format(value, areaDetails.Units, areaDetails.DecimalPlaces, true, true);
      }
    }

    #region Nested types

    /// <summary>
    /// Holds the result of GetAttributeUseValues: each flag comes from one AttributeUse value,
    /// except Required, which also keeps a RequiredEdit definition.
    /// </summary>
    class AttributeUseValues
    {
      public bool Collapsed { get; set; }
      public bool Visible { get; set; }
      public bool ReadOnly { get; set; }
      public bool Required { get; set; }
    }

    #endregion
  }
}
