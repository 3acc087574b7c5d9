using System.Linq;
using System.Windows;
using System.Windows.Ink;

namespace BrariVan.Controls.StyleDictionaries
{
    /// <summary>
    /// Holds the ComponentResourceKey for every shared icon, geometry and legacy style. Each key
    /// pairs typeof(CommonIcons) with a string id. WPF treats two ComponentResourceKeys as equal
    /// only when both the type and the id match, so each id here must match, character for
    /// character and in the same case, the x:Key the style dictionary uses with the same type.
    /// Renaming a field is safe for callers that recompile, but changing an id string breaks every
    /// lookup until the dictionary entry is renamed to match.
    /// </summary>
    public static class CommonIcons
    {
        #region common icons

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionABLogoGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionABLogoGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionABLogoIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionABLogoIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionABLogoSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionABLogoSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionABLogoSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionABLogoSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionAccountDetailsOutlineGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAccountDetailsOutlineGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionAccountDetailsOutlineIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAccountDetailsOutlineIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionAccountDetailsGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAccountDetailsGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionAccountDetailsIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAccountDetailsIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionAccountDetailsSmallOutlineGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAccountDetailsSmallOutlineGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionAccountDetailsSmallOutlineIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAccountDetailsSmallOutlineIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionAccountDetailsSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAccountDetailsSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionAccountDetailsSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAccountDetailsSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionAccountGroupOutlineGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAccountGroupOutlineGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionAccountGroupOutlineIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAccountGroupOutlineIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionAccountGroupOutlineSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAccountGroupOutlineSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionAccountGroupOutlineSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAccountGroupOutlineSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionAddGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAddGeometry");
        
        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionAddGeometrySlimKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAddGeometrySlim");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionAddIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAddIcon");
        
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionAddIconSlimKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAddIconSlim");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionAddSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAddSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionAddSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAddSmallIcon");

        /// <summary>
        /// Ag-Fa Portlet Geometries
        /// </summary>
        public static readonly ResourceKey ActionAddPortletGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAddPortletGeometry");
        /// <summary>
        /// Ag-Fa Portlet Icons
        /// </summary>
        public static readonly ResourceKey ActionAddPortletIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAddPortletIcon");

        /// <summary>
        /// Ag-Fa Portlet Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionAddPortletSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAddPortletSmallGeometry");
        /// <summary>
        /// Ag-Fa Portlet Small Icons
        /// </summary>
        public static readonly ResourceKey ActionAddPortletSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAddPortletSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionAnnotateGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAnnotateGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionAnnotateIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAnnotateIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionAnnotateSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAnnotateSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionAnnotateSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAnnotateSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionAttachGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAttachGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionAttachIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAttachIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionAttachSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAttachSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionAttachSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAttachSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionBezirCurveGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionBezirCurveGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionBezirCurveIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionBezirCurveIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionBezirCurveSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionBezirCurveSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionBezirCurveSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionBezirCurveSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionBlankDocumentGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionBlankDocumentGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionBlankDocumentIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionBlankDocumentIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionBlankDocumentSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionBlankDocumentSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionBlankDocumentSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionBlankDocumentSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionCalendarGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionCalendarGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionCalendarIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionCalendarIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionCalendarSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionCalendarSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionCalendarSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionCalendarSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionCascadeGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionCascadeGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionCascadeIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionCascadeIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionCascadeSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionCascadeSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionCascadeSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionCascadeSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionChainGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionChainGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionChainIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionChainIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionChainSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionChainSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionChainSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionChainSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionChartAreaGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionChartAreaGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionChartAreaIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionChartAreaIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionChartAreaSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionChartAreaSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionChartAreaSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionChartAreaSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionChartBarGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionChartBarGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionChartBarIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionChartBarIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionChartBarSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionChartBarSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionChartBarSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionChartBarSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionChartComplexLineGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionChartComplexLineGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionChartComplexLineIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionChartComplexLineIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionChartComplexLineSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionChartComplexLineSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionChartComplexLineSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionChartComplexLineSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionChartCurveGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionChartCurveGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionChartCurveIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionChartCurveIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionChartCurveSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionChartCurveSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionChartCurveSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionChartCurveSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionChartSimpleLineGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionChartSimpleLineGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionChartSimpleLineIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionChartSimpleLineIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionChartSimpleLineSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionChartSimpleLineSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionChartSimpleLineSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionChartSimpleLineSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionChatGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionChatGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionChatIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionChatIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionChatSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionChatSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionChatSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionChatSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionCheckmarkGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionCheckmarkGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionCheckmarkIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionCheckmarkIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionCheckmarkSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionCheckmarkSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionCheckmarkSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionCheckmarkSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionCloneGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionCloneGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionCloneIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionCloneIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionCloneSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionCloneSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionCloneSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionCloneSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionCloseGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionCloseGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionCloseIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionCloseIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionCloseSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionCloseSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionCloseSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionCloseSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionCloseCircleGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionCloseCircleGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionCloseCircleIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionCloseCircleIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionCloseCircleSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionCloseCircleSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionCloseCircleSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionCloseCircleSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionContactPersonOutlineGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionContactPersonOutlineGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionContactPersonOutlineIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionContactPersonOutlineIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionContactPersonOutlineSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionContactPersonOutlineSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionContactPersonOutlineSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionContactPersonOutlineSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionContactsSettingsGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionContactsSettingsGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionContactsSettingsIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionContactsSettingsIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionContactsSettingsSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionContactsSettingsSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionContactsSettingsSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionContactsSettingsSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionContextHelpGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionContextHelpGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionContextHelpIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionContextHelpIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionContextHelpSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionContextHelpSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionContextHelpSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionContextHelpSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionContextInfoGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionContextInfoGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionContextInfoIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionContextInfoIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionContextInfoSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionContextInfoSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionContextInfoSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionContextInfoSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionClearFilterGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionClearFilterGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionClearFilterIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionClearFilterIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionClearFilterSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionClearFilterSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionClearFilterSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionClearFilterSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionDBContactsOutlineGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDBContactsOutlineGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionDBContactsOutlineIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDBContactsOutlineIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionDBContactsOutlineSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDBContactsOutlineSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionDBContactsOutlineSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDBContactsOutlineSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionDBContactsGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDBContactsGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionDBContactsIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDBContactsIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionDBContactsSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDBContactsSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionDBContactsSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDBContactsSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionDisconnectedGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDisconnectedGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionDisconnectedIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDisconnectedIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionDisconnectedSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDisconnectedSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionDisconnectedSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDisconnectedSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionDocumentGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDocumentGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionDocumentIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDocumentIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionDocumentSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDocumentSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionDocumentSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDocumentSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionDownloadGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDownloadGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionDownloadIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDownloadIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionDownloadSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDownloadSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionDownloadSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDownloadSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionDownloadDocumentGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDownloadDocumentGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionDownloadDocumentIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDownloadDocumentIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionDownloadDocumentSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDownloadDocumentSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionDownloadDocumentSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDownloadDocumentSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionDownloadSelectedGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDownloadSelectedGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionDownloadSelectedIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDownloadSelectedIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionDownloadSelectedSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDownloadSelectedSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionDownloadSelectedSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDownloadSelectedSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionDuplicateDocumentGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDuplicateDocumentGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionDuplicateDocumentIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDuplicateDocumentIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionDuplicateDocumentSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDuplicateDocumentSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionDuplicateDocumentSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDuplicateDocumentSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionEditGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionEditGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionEditIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionEditIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionEditSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionEditSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionEditSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionEditSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionExcelGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionExcelGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionExcelIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionExcelIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionExcelSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionExcelSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionExcelSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionExcelSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionExitGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionExitGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionExitIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionExitIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionExitSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionExitSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionExitSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionExitSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionFastOrdersGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionFastOrdersGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionFastOrdersIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionFastOrdersIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionFastOrdersSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionFastOrdersSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionFastOrdersSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionFastOrdersSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionFilterGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionFilterGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionFilterIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionFilterIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionFilterSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionFilterSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionFilterSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionFilterSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionFirstAidGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionFirstAidGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionFirstAidIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionFirstAidIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionFirstAidSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionFirstAidSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionFirstAidSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionFirstAidSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionFolderOutlineGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionFolderOutlineGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionFolderOutlineIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionFolderOutlineIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionFolderOutlineSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionFolderOutlineSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionFolderOutlineSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionFolderOutlineSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionForwardDocumentGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionForwardDocumentGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionForwardDocumentIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionForwardDocumentIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionForwardDocumentSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionForwardDocumentSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionForwardDocumentSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionForwardDocumentSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionGlobalGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionGlobalGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionGlobalIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionGlobalIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionGlobalSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionGlobalSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionGlobalSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionGlobalSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionGridGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionGridGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionGridIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionGridIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionGridSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionGridSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionGridSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionGridSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionHelpGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionHelpGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionHelpIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionHelpIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionHelpSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionHelpSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionHelpSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionHelpSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionHideGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionHideGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionHideIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionHideIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionHideSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionHideSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionHideSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionHideSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionInfoGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionInfoGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionInfoIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionInfoIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionInfoSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionInfoSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionInfoSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionInfoSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionJoinGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionJoinGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionJoinIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionJoinIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionJoinSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionJoinSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionJoinSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionJoinSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionLayersGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionLayersGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionLayersIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionLayersIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionLayersSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionLayersSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionLayersSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionLayersSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionLinkGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionLinkGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionLinkIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionLinkIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionLinkSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionLinkSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionLinkSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionLinkSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionListGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionListGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionListIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionListIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionListSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionListSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionListSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionListSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionLockGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionLockGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionLockIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionLockIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionLockSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionLockSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionLockSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionLockSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionMailGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionMailGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionMailIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionMailIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionMailSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionMailSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionMailSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionMailSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionMailOutlineGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionMailOutlineGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionMailOutlineIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionMailOutlineIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionMailOutlineSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionMailOutlineSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionMailOutlineSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionMailOutlineSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionMenuGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionMenuGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionMenuIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionMenuIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionMenuSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionMenuSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionMenuSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionMenuSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionMergeGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionMergeGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionMergeIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionMergeIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionMergeSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionMergeSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionMergeSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionMergeSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionMessageGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionMessageGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionMessageIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionMessageIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionMessageSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionMessageSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionMessageSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionMessageSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionMessageOutlineGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionMessageOutlineGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionMessageOutlineIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionMessageOutlineIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionMessageOutlineSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionMessageOutlineSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionMessageOutlineSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionMessageOutlineSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionMobileGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionMobileGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionMobileIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionMobileIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionMobileSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionMobileSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionMobileSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionMobileSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionPauseGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPauseGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionPauseIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPauseIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionPauseSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPauseSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionPauseSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPauseSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionPCScreenGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPCScreenGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionPCScreenIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPCScreenIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionPCScreenSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPCScreenSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionPCScreenSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPCScreenSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionPhoneGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPhoneGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionPhoneIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPhoneIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionPhoneSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPhoneSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionPhoneSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPhoneSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionPhoneDirectoryGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPhoneDirectoryGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionPhoneDirectoryIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPhoneDirectoryIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionPhoneDirectorySmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPhoneDirectorySmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionPhoneDirectorySmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPhoneDirectorySmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionPlayGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPlayGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionPlayIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPlayIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionPlaySmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPlaySmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionPlaySmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPlaySmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionPreferencesGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPreferencesGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionPreferencesIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPreferencesIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionPreferencesSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPreferencesSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionPreferencesSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPreferencesSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionPrintGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPrintGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionPrintIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPrintIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionPrintSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPrintSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionPrintSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPrintSmallIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionPrintOutlineSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPrintOutlineSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionPrintOutlineSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPrintOutlineSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionPrintOutlineGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPrintOutlineGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionPrintOutlineIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPrintOutlineIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionSaveOutlineGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionSaveOutlineGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionSaveOutlineIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionSaveOutlineIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionSaveOutlineSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionSaveOutlineSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionSaveOutlineSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionSaveOutlineSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionFolderGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionFolderGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionFolderIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionFolderIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionFolderSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionFolderSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionFolderSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionFolderSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionContactPersonGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionContactPersonGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionContactPersonIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionContactPersonIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionContactPersonSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionContactPersonSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionContactPersonSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionContactPersonSmallIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionAccountGroupSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAccountGroupSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionAccountGroupSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAccountGroupSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionAccountGroupGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAccountGroupGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionAccountGroupIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAccountGroupIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionReplyGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionReplyGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionReplyIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionReplyIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionReplySmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionReplySmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionReplySmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionReplySmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionReloadGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionReloadGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionReloadIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionReloadIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionReloadSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionReloadSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionReloadSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionReloadSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionReplyOutlineGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionReplyOutlineGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionReplyOutlineIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionReplyOutlineIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionReplyOutlineSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionReplyOutlineSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionReplyOutlineSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionReplyOutlineSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionRevertGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionRevertGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionRevertIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionRevertIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionRevertSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionRevertSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionRevertSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionRevertSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionSaveGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionSaveGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionSaveIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionSaveIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionSaveSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionSaveSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionSaveSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionSaveSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionSearchGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionSearchGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionSearchIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionSearchIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionSearchSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionSearchSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionSearchSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionSearchSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionSettingsGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionSettingsGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionSettingsIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionSettingsIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionSettingsSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionSettingsSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionSettingsSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionSettingsSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionStarGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionStarGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionStarIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionStarIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionStarSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionStarSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionStarSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionStarSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionTimeGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionTimeGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionTimeIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionTimeIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionTimeSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionTimeSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionTimeSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionTimeSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionTOSGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionTOSGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionTOSIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionTOSIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionTOSSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionTOSSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionTOSSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionTOSSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionTrashGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionTrashGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionTrashIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionTrashIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionTrashSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionTrashSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionTrashSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionTrashSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionUndoGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionUndoGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionUndoIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionUndoIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionUndoSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionUndoSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionUndoSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionUndoSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionUploadGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionUploadGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionUploadIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionUploadIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionUploadSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionUploadSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionUploadSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionUploadSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionUploadDocumentGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionUploadDocumentGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionUploadDocumentIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionUploadDocumentIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionUploadDocumentSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionUploadDocumentSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionUploadDocumentSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionUploadDocumentSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionUploadSelectedGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionUploadSelectedGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionUploadSelectedIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionUploadSelectedIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionUploadSelectedSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionUploadSelectedSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionUploadSelectedSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionUploadSelectedSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionViewGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionViewGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionViewIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionViewIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionViewSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionViewSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionViewSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionViewSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionWarningCircleGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionWarningCircleGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionWarningCircleIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionWarningCircleIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionWarningCircleSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionWarningCircleSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionWarningCircleSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionWarningCircleSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionWarningTriangleGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionWarningTriangleGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionWarningTriangleIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionWarningTriangleIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionWarningTriangleSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionWarningTriangleSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionWarningTriangleSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionWarningTriangleSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionWeightEqualGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionWeightEqualGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionWeightEqualIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionWeightEqualIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionWeightEqualSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionWeightEqualSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionWeightEqualSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionWeightEqualSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionWeightNotEqualGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionWeightNotEqualGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionWeightNotEqualIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionWeightNotEqualIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionWeightNotEqualSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionWeightNotEqualSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionWeightNotEqualSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionWeightNotEqualSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionZoomInGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionZoomInGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionZoomInIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionZoomInIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionZoomInSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionZoomInSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionZoomInSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionZoomInSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionZoomOutGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionZoomOutGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionZoomOutIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionZoomOutIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionZoomOutSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionZoomOutSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionZoomOutSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionZoomOutSmallIcon");
        
        #endregion

        #region unique Icons and Add-on

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionAdobeReaderGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAdobeReaderGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionAdobeReaderIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionAdobeReaderIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionGaugeGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionGaugeGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionGaugeIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionGaugeIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionWrenchOutlineGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionWrenchOutlineGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionWrenchOutlineIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionWrenchOutlineIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionWrenchDoubleHeadOutlineGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionWrenchDoubleHeadOutlineGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionWrenchDoubleHeadOutlineIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionWrenchDoubleHeadOutlineIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionDrawerGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDrawerGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionDrawerIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionDrawerIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionPinLeftOutlineGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPinLeftOutlineGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionPinLeftOutlineIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPinLeftOutlineIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionPinDownOutlineGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPinDownOutlineGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionPinDownOutlineIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPinDownOutlineIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionPinLeftBottomOutlineGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPinLeftBottomOutlineGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionPinLeftBottomOutlineIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPinLeftBottomOutlineIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionPinLeftGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPinLeftGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionPinLeftIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPinLeftIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionPinDownGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPinDownGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionPinDownIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPinDownIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionPinLeftBottomGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPinLeftBottomGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionPinLeftBottomIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPinLeftBottomIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey AddonCaretDownGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "AddonCaretDownGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey AddonCaretDownIconKey = new ComponentResourceKey(typeof(CommonIcons), "AddonCaretDownIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey AddonCaretLeftGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "AddonCaretLeftGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey AddonCaretLeftIconKey = new ComponentResourceKey(typeof(CommonIcons), "AddonCaretLeftIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey AddonCaretRightGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "AddonCaretRightGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey AddonCaretRightIconKey = new ComponentResourceKey(typeof(CommonIcons), "AddonCaretRightIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey AddonCaretUpGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "AddonCaretUpGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey AddonCaretUpIconKey = new ComponentResourceKey(typeof(CommonIcons), "AddonCaretUpIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey AddonChevronLeftGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "AddonChevronLeftGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey AddonChevronLeftIconKey = new ComponentResourceKey(typeof(CommonIcons), "AddonChevronLeftIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey AddonChevronRightGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "AddonChevronRightGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey AddonChevronRightIconKey = new ComponentResourceKey(typeof(CommonIcons), "AddonChevronRightIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey AddonCollapseGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "AddonCollapseGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey AddonCollapseIconKey = new ComponentResourceKey(typeof(CommonIcons), "AddonCollapseIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey AddonCollapseBoxGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "AddonCollapseBoxGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey AddonCollapseBoxIconKey = new ComponentResourceKey(typeof(CommonIcons), "AddonCollapseBoxIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey AddonExpandGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "AddonExpandGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey AddonExpandIconKey = new ComponentResourceKey(typeof(CommonIcons), "AddonExpandIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey AddonExpandBoxGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "AddonExpandBoxGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey AddonExpandBoxIconKey = new ComponentResourceKey(typeof(CommonIcons), "AddonExpandBoxIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey AddonSingleChevronDownGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "AddonSingleChevronDownGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey AddonSingleChevronDownIconKey = new ComponentResourceKey(typeof(CommonIcons), "AddonSingleChevronDownIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey AddonSingleChevronLeftGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "AddonSingleChevronLeftGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey AddonSingleChevronLeftIconKey = new ComponentResourceKey(typeof(CommonIcons), "AddonSingleChevronLeftIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey AddonSingleChevronRightGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "AddonSingleChevronRightGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey AddonSingleChevronRightIconKey = new ComponentResourceKey(typeof(CommonIcons), "AddonSingleChevronRightIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey AddonSingleChevronUpGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "AddonSingleChevronUpGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey AddonSingleChevronUpIconKey = new ComponentResourceKey(typeof(CommonIcons), "AddonSingleChevronUpIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey AddonCaretSmallDownGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "AddonCaretSmallDownGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey AddonCaretSmallDownIconKey = new ComponentResourceKey(typeof(CommonIcons), "AddonCaretSmallDownIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey AddonCaretSmallLeftGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "AddonCaretSmallLeftGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey AddonCaretSmallLeftIconKey = new ComponentResourceKey(typeof(CommonIcons), "AddonCaretSmallLeftIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey AddonCaretSmallRightGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "AddonCaretSmallRightGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey AddonCaretSmallRightIconKey = new ComponentResourceKey(typeof(CommonIcons), "AddonCaretSmallRightIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey AddonCaretSmallUpGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "AddonCaretSmallUpGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey AddonCaretSmallUpIconKey = new ComponentResourceKey(typeof(CommonIcons), "AddonCaretSmallUpIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey AddonArrowRightSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "AddonArrowRightSmallGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey AddonArrowRightSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "AddonArrowRightSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey AddonArrowLeftSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "AddonArrowLeftSmallGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey AddonArrowLeftSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "AddonArrowLeftSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey AddonArrowDownSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "AddonArrowDownSmallGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey AddonArrowDownSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "AddonArrowDownSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey AddonArrowUpSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "AddonArrowUpSmallGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey AddonArrowUpSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "AddonArrowUpSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey AddonArrowRightGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "AddonArrowRightGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey AddonArrowRightIconKey = new ComponentResourceKey(typeof(CommonIcons), "AddonArrowRightIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey AddonArrowLeftGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "AddonArrowLeftGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey AddonArrowLeftIconKey = new ComponentResourceKey(typeof(CommonIcons), "AddonArrowLeftIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey AddonArrowDownGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "AddonArrowDownGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey AddonArrowDownIconKey = new ComponentResourceKey(typeof(CommonIcons), "AddonArrowDownIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey AddonArrowUpGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "AddonArrowUpGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey AddonArrowUpIconKey = new ComponentResourceKey(typeof(CommonIcons), "AddonArrowUpIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionStarOutlineGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionStarOutlineGeometry");
        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionStarOutlineSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionStarOutlineSmallGeometry");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionCogOutlineGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionCogOutlineGeometry");
        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionContextHelpOutlineGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionContextHelpOutlineGeometry");
        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionContextInfoOutlineGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionContextInfoOutlineGeometry");
        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionBellGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionBellGeometry");
        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionBellOutlineGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionBellOutlineGeometry");
        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionBellSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionBellSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionBellOutlineSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionBellOutlineSmallGeometry");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionChatOutlineGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionChatOutlineGeometry");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionChatOutlineSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionChatOutlineSmallGeometry");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionPhoneOutlineGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPhoneOutlineGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionStarOutlineIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionStarOutlineIcon");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionStarOutlineSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionStarOutlineSmallIcon");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionCogOutlineIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionCogOutlineIcon");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionContextHelpOutlineIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionContextHelpOutlineIcon");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionContextInfoOutlineIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionContextInfoOutlineIcon");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionBellIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionBellIcon");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionBellOutlineIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionBellOutlineIcon");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionBellSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionBellSmallIcon");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionBellOutlineSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionBellOutlineSmallIcon");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionChatOutlineIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionChatOutlineIcon");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionChatOutlineSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionChatOutlineSmallIcon");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionPhoneOutlineIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionPhoneOutlineIcon");
        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionContextHelpOutlineSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionContextHelpOutlineSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionContextHelpOutlineSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionContextHelpOutlineSmallIcon");
        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionContextInfoOutlineSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionContextInfoOutlineSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionContextInfoOutlineSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionContextInfoOutlineSmallIcon");

        /// <summary>
        /// Ag-Fa Small Geometries
        /// </summary>
        public static readonly ResourceKey ActionMoonSmallGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionMoonSmallGeometry");
        /// <summary>
        /// Ag-Fa Small Icons
        /// </summary>
        public static readonly ResourceKey ActionMoonSmallIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionMoonSmallIcon");

        /// <summary>
        /// Ag-Fa Geometries
        /// </summary>
        public static readonly ResourceKey ActionMoonGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "ActionMoonGeometry");
        /// <summary>
        /// Ag-Fa Icons
        /// </summary>
        public static readonly ResourceKey ActionMoonIconKey = new ComponentResourceKey(typeof(CommonIcons), "ActionMoonIcon");

        #endregion unique icons and add-on

        #region icons that are deprecated, moved from PortalDynamics styles

        /// <summary>
        /// AddTab Icon
        /// </summary>
        public static readonly ResourceKey AddTabIconKey = new ComponentResourceKey(typeof(CommonIcons), "AddTabIcon");

        /// <summary>
        /// Slim AddTab Icon
        /// </summary>
        public static readonly ResourceKey AddTabSlimIconKey = new ComponentResourceKey(typeof(CommonIcons), "AddTabSlimIcon");

        /// <summary>
        /// From here on, most keys have no summary. Their ids mostly drop the "Key" suffix of the
        /// field name, but a few keep it, so check each id string rather than deriving it from the
        /// field name.
        /// </summary>
        public static readonly ResourceKey ApplicationIconKey = new ComponentResourceKey(typeof(CommonIcons), "ApplicationIcon");

        /// <summary>
        /// The field name and the id differ here, "CalendarIconKey" against "CalendarIcon". A
        /// lookup matches on the id, so keep it as it is.
        /// </summary>
        public static readonly ResourceKey CalendarIconKey = new ComponentResourceKey(typeof(CommonIcons), "CalendarIcon");

        /// <summary>
        /// This is an alias, not a separate key. It holds the same object as CalendarIconKey, so
        /// both names resolve to the one "CalendarIcon" resource. A separate light variant would
        /// need its own new ComponentResourceKey and a matching dictionary entry. Static fields are
        /// set in declaration order, so this line must stay below CalendarIconKey, or it would copy
        /// null.
        /// </summary>
        public static readonly ResourceKey CalendarIconLightKey = CalendarIconKey;

        /// <summary>
        /// Previous and next keys come in pairs, one for each step size. Each id needs its own
        /// dictionary entry.
        /// </summary>
        public static readonly ResourceKey PreviousYearIconKey = new ComponentResourceKey(typeof(CommonIcons), "PreviousYearIcon");

        public static readonly ResourceKey NextYearIconKey = new ComponentResourceKey(typeof(CommonIcons), "NextYearIcon");

        public static readonly ResourceKey PreviousMonthIconKey = new ComponentResourceKey(typeof(CommonIcons), "PreviousMonthIcon");

        public static readonly ResourceKey NextMonthIconKey = new ComponentResourceKey(typeof(CommonIcons), "NextMonthIcon");

        /// <summary>
        /// ClearImage, ClearImage_Rollover and ClearImageStyle are three distinct resources. They
        /// look like an image, its rollover state and a style, so a rename must keep all three ids
        /// in step with the dictionary.
        /// </summary>
        public static readonly ResourceKey ClearImageKey = new ComponentResourceKey(typeof(CommonIcons), "ClearImage");

        /// <summary>
        /// The id keeps the underscore ("ClearImage_Rollover") even though the field name has none.
        /// Lookups only match this exact spelling.
        /// </summary>
        public static readonly ResourceKey ClearImageRolloverKey = new ComponentResourceKey(typeof(CommonIcons), "ClearImage_Rollover");

        /// <summary>
        /// Resolves to a style rather than an image. The value found under this key should be used
        /// where a Style is expected.
        /// </summary>
        public static readonly ResourceKey ClearImageStyleKey = new ComponentResourceKey(typeof(CommonIcons), "ClearImageStyle");

        /// <summary>
        /// Ag-Fa ActionSettings Geometries
        /// </summary>
        public static readonly ResourceKey CogGeometryKey = ActionSettingsGeometryKey;

        /// <summary>
        /// Despite the class name, this key names a button style. Consumers must assign it to a
        /// Style property.
        /// </summary>
        public static readonly ResourceKey CogButtonStyleKey = new ComponentResourceKey(typeof(CommonIcons), "CogButtonStyle"); // this is not an icon at all, this is a deprecated style

        /// <summary>
        /// Base key for the delete image. DeleteImageLightKey below copies it.
        /// </summary>
        public static readonly ResourceKey DeleteImageKey = new ComponentResourceKey(typeof(CommonIcons), "DeleteImage");

        /// <summary>
        /// This is an alias of DeleteImageKey, the same object, so "light" and normal resolve to
        /// one "DeleteImage" resource. It must stay declared after DeleteImageKey because static
        /// fields are set in textual order.
        /// </summary>
        public static readonly ResourceKey DeleteImageLightKey = DeleteImageKey;

        /// <summary>
        /// Legacy image key. The id drops the field's "Key" suffix, as most entries in this group
        /// do.
        /// </summary>
        public static readonly ResourceKey EnvelopeImageKey = new ComponentResourceKey(typeof(CommonIcons), "EnvelopeImage");

        /// <summary>
        /// Legacy print image, separate from the ActionPrint* geometry and icon keys above. The two
        /// resolve to different dictionary entries.
        /// </summary>
        public static readonly ResourceKey PrintImageKey = new ComponentResourceKey(typeof(CommonIcons), "PrintImage");
        
        /// <summary>
        /// Legacy help image, separate from ActionHelpIconKey. It does not alias the newer key.
        /// </summary>
        public static readonly ResourceKey HelpImageKey = new ComponentResourceKey(typeof(CommonIcons), "HelpImage");

        /// <summary>
        /// Legacy Excel icon with its own id, "ExcelIcon". It is not the same resource as
        /// ActionExcelIconKey.
        /// </summary>
        public static readonly ResourceKey ExcelIconKey = new ComponentResourceKey(typeof(CommonIcons), "ExcelIcon");

        /// <summary>
        /// The id is just "Exclamation", with no Icon or Image suffix.
        /// </summary>
        public static readonly ResourceKey ExclamationKey = new ComponentResourceKey(typeof(CommonIcons), "Exclamation");

        /// <summary>
        /// This one has its own id. The close counterpart, ClosePortletGeometryKey, by contrast, is
        /// an alias of ActionCloseGeometryKey.
        /// </summary>
        public static readonly ResourceKey UnpinPortletGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "UnpinPortletGeometry");

        /// <summary>
        /// Ag-Fa ActionClose Geometries
        /// </summary>
        public static readonly ResourceKey ClosePortletGeometryKey = ActionCloseGeometryKey;

        /// <summary>
        /// The "AB" prefix appears as it stands in the id "ABSelectedPath".
        /// </summary>
        public static readonly ResourceKey ABSelectedPathKey = new ComponentResourceKey(typeof(CommonIcons), "ABSelectedPath");

        /// <summary>
        /// Selected and not-selected variants are separate ids. A control switching between them
        /// needs both entries present in the dictionary.
        /// </summary>
        public static readonly ResourceKey UnpinSelectedKey = new ComponentResourceKey(typeof(CommonIcons), "UnpinSelected");

        /// <summary>
        /// This is the counterpart of UnpinSelectedKey and must exist alongside it.
        /// </summary>
        public static readonly ResourceKey UnpinNotSelectedKey = new ComponentResourceKey(typeof(CommonIcons), "UnpinNotSelected");

        /// <summary>
        /// The XShapeSelected variants (plain, PopupWindow, InfoWindow) are three separate
        /// resources. They are not one resource with a parameter.
        /// </summary>
        public static readonly ResourceKey XShapeSelectedKey = new ComponentResourceKey(typeof(CommonIcons), "XShapeSelected");

        /// <summary>
        /// This is the popup-window variant of XShapeSelected. Its id is independent of the plain
        /// one.
        /// </summary>
        public static readonly ResourceKey XShapeSelectedPopupWindowKey = new ComponentResourceKey(typeof(CommonIcons), "XShapeSelectedPopupWindow");

        /// <summary>
        /// This is the info-window variant of XShapeSelected, also with its own id.
        /// </summary>
        public static readonly ResourceKey XShapeSelectedInfoWindowKey = new ComponentResourceKey(typeof(CommonIcons), "XShapeSelectedInfoWindow");

        /// <summary>
        /// Unlike most legacy entries, this id keeps the "Key" suffix ("InfoWindowMaximizeKey").
        /// The dictionary entry must carry that suffix too.
        /// </summary>
        public static readonly ResourceKey InfoWindowMaximizeKey = new ComponentResourceKey(typeof(CommonIcons), "InfoWindowMaximizeKey");

        /// <summary>
        /// As with InfoWindowMaximizeKey, the id includes "Key" ("InfoWindowNormalizeKey").
        /// </summary>
        public static readonly ResourceKey InfoWindowNormalizeKey = new ComponentResourceKey(typeof(CommonIcons), "InfoWindowNormalizeKey");

        /// <summary>
        /// The portlet window ids drop the "Key" suffix, unlike the InfoWindow pair just above.
        /// Don't copy one naming pattern onto the other.
        /// </summary>
        public static readonly ResourceKey PortletWindowMinimizeKey = new ComponentResourceKey(typeof(CommonIcons), "PortletWindowMinimize");

        /// <summary>
        /// This id also has no "Key" suffix.
        /// </summary>
        public static readonly ResourceKey PortletWindowMaximizeKey = new ComponentResourceKey(typeof(CommonIcons), "PortletWindowMaximize");

        /// <summary>
        /// This id also has no "Key" suffix.
        /// </summary>
        public static readonly ResourceKey PortletWindowNormalizeKey = new ComponentResourceKey(typeof(CommonIcons), "PortletWindowNormalize");

        /// <summary>
        /// This is the not-selected counterpart to the XShapeSelected keys. Its id ends in "Image",
        /// unlike theirs.
        /// </summary>
        public static readonly ResourceKey XShapeNotSelectedImageKey = new ComponentResourceKey(typeof(CommonIcons), "XShapeNotSelectedImage");

        /// <summary>
        /// Legacy pin image. It is distinct from the ActionPin* geometry and icon keys in the
        /// region above.
        /// </summary>
        public static readonly ResourceKey PinPortletImageKey = new ComponentResourceKey(typeof(CommonIcons), "PinPortletImage");

        /// <summary>
        /// Restore is a separate id from Normalize, even though both apply to portlet windows.
        /// </summary>
        public static readonly ResourceKey PortletWindowRestoreKey = new ComponentResourceKey(typeof(CommonIcons), "PortletWindowRestore");

        /// <summary>
        /// The id is "PhoneOld". It is distinct from ActionPhoneIconKey.
        /// </summary>
        public static readonly ResourceKey PhoneOldKey = new ComponentResourceKey(typeof(CommonIcons), "PhoneOld");

        /// <summary>
        /// Legacy plus image. It does not alias ActionAddIconKey.
        /// </summary>
        public static readonly ResourceKey PlusImageKey = new ComponentResourceKey(typeof(CommonIcons), "PlusImage");

        /// <summary>
        /// This id keeps the "Key" suffix ("ResizeShellImageKey"), unlike ResizeImage and
        /// ResizePortletImage next to it.
        /// </summary>
        public static readonly ResourceKey ResizeShellImageKey = new ComponentResourceKey(typeof(CommonIcons), "ResizeShellImageKey");

        /// <summary>
        /// Plain resize image. Its style partner is ResizeImageStyleKey.
        /// </summary>
        public static readonly ResourceKey ResizeImageKey = new ComponentResourceKey(typeof(CommonIcons), "ResizeImage");

        /// <summary>
        /// Portlet resize image. Its style partner is ResizePortletImageStyleKey.
        /// </summary>
        public static readonly ResourceKey ResizePortletImageKey = new ComponentResourceKey(typeof(CommonIcons), "ResizePortletImage");

        /// <summary>
        /// Resolves to a style, not an image. It pairs with ResizeImageKey.
        /// </summary>
        public static readonly ResourceKey ResizeImageStyleKey = new ComponentResourceKey(typeof(CommonIcons), "ResizeImageStyle");

        /// <summary>
        /// Resolves to a style, not an image. It pairs with ResizePortletImageKey.
        /// </summary>
        public static readonly ResourceKey ResizePortletImageStyleKey = new ComponentResourceKey(typeof(CommonIcons), "ResizePortletImageStyle");

        /// <summary>
        /// This style id keeps the "Key" suffix ("ResizeShellImageStyleKey"), matching how
        /// ResizeShellImageKey is spelt.
        /// </summary>
        public static readonly ResourceKey ResizeShellImageStyleKey = new ComponentResourceKey(typeof(CommonIcons), "ResizeShellImageStyleKey");

        /// <summary>
        /// Resolves to a style. The arrow shapes themselves are under ScrollRightArrowKey and
        /// ScrollLeftArrowKey.
        /// </summary>
        public static readonly ResourceKey ScrollRightArrowStyleKey = new ComponentResourceKey(typeof(CommonIcons), "ScrollRightArrowStyle");

        /// <summary>
        /// Arrow resource. It is separate from its style key above.
        /// </summary>
        public static readonly ResourceKey ScrollRightArrowKey = new ComponentResourceKey(typeof(CommonIcons), "ScrollRightArrow");

        /// <summary>
        /// Only the right arrow has a style key among these. The left arrow has only this one.
        /// </summary>
        public static readonly ResourceKey ScrollLeftArrowKey = new ComponentResourceKey(typeof(CommonIcons), "ScrollLeftArrow");

        /// <summary>
        /// This key names a button style, not an icon. Assign it to a Style property.
        /// </summary>
        public static readonly ResourceKey SupportButtonStyleKey = new ComponentResourceKey(typeof(CommonIcons), "SupportButtonStyle"); // this is not an icon at all, this is a deprecated style

        /// <summary>
        /// Ag-Fa ActionHelp Geometries
        /// </summary>
        public static readonly ResourceKey QuestionGeometryKey = ActionHelpGeometryKey;

        /// <summary>
        /// This is a deprecated button style. The question geometry it likely uses is
        /// QuestionGeometryKey, an alias of ActionHelpGeometryKey.
        /// </summary>
        public static readonly ResourceKey QuestionButtonStyleKey = new ComponentResourceKey(typeof(CommonIcons), "QuestionButtonStyle"); // this is not an icon at all, this is a deprecated style

        /// <summary>
        /// Ag-Fa ActionInfo Geometries
        /// </summary>
        public static readonly ResourceKey InformationGeometryKey = ActionInfoGeometryKey;

        /// <summary>
        /// This is a deprecated button style, separate from InformationGeometryKey, which aliases
        /// ActionInfoGeometryKey.
        /// </summary>
        public static readonly ResourceKey InformationButtonStyleKey = new ComponentResourceKey(typeof(CommonIcons), "InformationButtonStyle"); // this is not an icon at all, this is a deprecated style

        /// <summary>
        /// This is a deprecated button style for the simple shell. It is distinct from
        /// SupportButtonStyleKey and SimpleSupportButtonStyleKey.
        /// </summary>
        public static readonly ResourceKey SimpleShellSupportButtonStyleKey = new ComponentResourceKey(typeof(CommonIcons), "SimpleShellSupportButtonStyle"); // this is not an icon at all, this is a deprecated style

        /// <summary>
        /// This is a deprecated button style with its own id.
        /// </summary>
        public static readonly ResourceKey SimpleShellInformationButtonStyleKey = new ComponentResourceKey(typeof(CommonIcons), "SimpleShellInformationButtonStyle"); // this is not an icon at all, this is a deprecated style

        /// <summary>
        /// "Prerefences" is spelt this way in both the field name and the id. A lookup only matches
        /// that spelling, so correcting one without the dictionary entry breaks it.
        /// </summary>
        public static readonly ResourceKey SimpleShellPrerefencesButtonStyleKey = new ComponentResourceKey(typeof(CommonIcons), "SimpleShellPrerefencesButtonStyle"); // this is not an icon at all, this is a deprecated style

        /// <summary>
        /// This is a deprecated style, separate from SimpleShellPrerefencesButtonStyleKey above.
        /// </summary>
        public static readonly ResourceKey SimpleShellPrimaryPreferencesButtonStyleKey = new ComponentResourceKey(typeof(CommonIcons), "SimpleShellPrimaryPreferencesButtonStyle"); // this is not an icon at all, this is a deprecated style

        /// <summary>
        /// This is a deprecated button style with its own id.
        /// </summary>
        public static readonly ResourceKey SimpleShellHelpButtonStyleKey = new ComponentResourceKey(typeof(CommonIcons), "SimpleShellHelpButtonStyle"); // this is not an icon at all, this is a deprecated style

        /// <summary>
        /// This is a menu item style, not a button style. Its id keeps the "Key" suffix
        /// ("SimpleShellContextMenuItemStyleKey").
        /// </summary>
        public static readonly ResourceKey SimpleShellContextMenuItemStyleKey = new ComponentResourceKey(typeof(CommonIcons), "SimpleShellContextMenuItemStyleKey"); // this is not an icon at all, this is a deprecated style

        /// <summary>
        /// Legacy image key with its own id.
        /// </summary>
        public static readonly ResourceKey SwapImageKey = new ComponentResourceKey(typeof(CommonIcons), "SwapImage");

        /// <summary>
        /// Legacy image. It is distinct from ActionCascadeIconKey.
        /// </summary>
        public static readonly ResourceKey CascadingImageKey = new ComponentResourceKey(typeof(CommonIcons), "CascadingImage");

        /// <summary>
        /// Ag-Fa ActionClose Geometries
        /// </summary>
        public static readonly ResourceKey CloseImageGeometryKey = ActionCloseGeometryKey;

        /// <summary>
        /// CloseImageGeometryKey above aliases ActionCloseGeometryKey, but this image key has its
        /// own "CloseImage" id.
        /// </summary>
        public static readonly ResourceKey CloseImageKey = new ComponentResourceKey(typeof(CommonIcons), "CloseImage");

        /// <summary>
        /// The shared circle geometry for the transport state keys below. It is a separate entry
        /// from the coloured variants.
        /// </summary>
        public static readonly ResourceKey TransportGeometryCircleKey = new ComponentResourceKey(typeof(CommonIcons), "TransportGeometryCircle");

        /// <summary>
        /// The transport colour variants (Amber, Red, Green, Black) are four independent ids. A new
        /// state needs both a new key and a new dictionary entry.
        /// </summary>
        public static readonly ResourceKey TransportAmberKey = new ComponentResourceKey(typeof(CommonIcons), "TransportAmber");

        /// <summary>
        /// Red transport variant.
        /// </summary>
        public static readonly ResourceKey TransportRedKey = new ComponentResourceKey(typeof(CommonIcons), "TransportRed");

        /// <summary>
        /// Green transport variant.
        /// </summary>
        public static readonly ResourceKey TransportGreenKey = new ComponentResourceKey(typeof(CommonIcons), "TransportGreen");

        /// <summary>
        /// Black transport variant.
        /// </summary>
        public static readonly ResourceKey TransportBlackKey = new ComponentResourceKey(typeof(CommonIcons), "TransportBlack");

        /// <summary>
        /// The disconnect state has a normal and an inverse variant, each with its own id.
        /// </summary>
        public static readonly ResourceKey TransportDisconnectKey = new ComponentResourceKey(typeof(CommonIcons), "TransportDisconnect");

        /// <summary>
        /// This is the inverse counterpart of TransportDisconnectKey.
        /// </summary>
        public static readonly ResourceKey TransportDisconnectInverseKey = new ComponentResourceKey(typeof(CommonIcons), "TransportDisconnectInverse");

        /// <summary>
        /// This is a distinct resource from TransportDisconnectKey.
        /// </summary>
        public static readonly ResourceKey TransportServiceDisconnectKey = new ComponentResourceKey(typeof(CommonIcons), "TransportServiceDisconnect");

        /// <summary>
        /// The id starts in lower case ("triangleFigures"), unlike every other id here. The
        /// dictionary key must match that case exactly.
        /// </summary>
        public static readonly ResourceKey TriangleFiguresKey = new ComponentResourceKey(typeof(CommonIcons), "triangleFigures");

        /// <summary>
        /// There is one triangle geometry for each direction (Up, Left, Right, Down), each with its
        /// own id.
        /// </summary>
        public static readonly ResourceKey UpTriangleGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "UpTriangleGeometry");

        /// <summary>
        /// Left-pointing variant.
        /// </summary>
        public static readonly ResourceKey LeftTriangleGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "LeftTriangleGeometry");

        /// <summary>
        /// Right-pointing variant.
        /// </summary>
        public static readonly ResourceKey RightTriangleGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "RightTriangleGeometry");

        /// <summary>
        /// Only the down triangle has additional Path and Image keys as well as its geometry.
        /// </summary>
        public static readonly ResourceKey DownTriangleGeometryKey = new ComponentResourceKey(typeof(CommonIcons), "DownTriangleGeometry");

        /// <summary>
        /// This is a Path resource. It is separate from DownTriangleGeometryKey.
        /// </summary>
        public static readonly ResourceKey DownTrianglePathKey = new ComponentResourceKey(typeof(CommonIcons), "DownTrianglePath");

        /// <summary>
        /// This is an Image resource. It is separate from the geometry and path keys for the same
        /// shape.
        /// </summary>
        public static readonly ResourceKey DownTriangleImageKey = new ComponentResourceKey(typeof(CommonIcons), "DownTriangleImage");

        /// <summary>
        /// ActionPreferences Geometries
        /// </summary>
        public static readonly ResourceKey WrenchGeometryKey = ActionPreferencesGeometryKey;

        /// <summary>
        /// The field is called WrenchPathKey but the id is "WrenchIcon". Lookups use the id, not
        /// the field name. WrenchGeometryKey just above is an alias of
        /// ActionPreferencesGeometryKey, not of this one.
        /// </summary>
        public static readonly ResourceKey WrenchPathKey = new ComponentResourceKey(typeof(CommonIcons), "WrenchIcon");

        /// <summary>
        /// Normal and hover states of the X circle are separate ids.
        /// </summary>
        public static readonly ResourceKey XCircleKey = new ComponentResourceKey(typeof(CommonIcons), "XCircle");

        /// <summary>
        /// Hover counterpart of XCircleKey.
        /// </summary>
        public static readonly ResourceKey XCircleHoverKey = new ComponentResourceKey(typeof(CommonIcons), "XCircleHover");

        /// <summary>
        /// "CircleXImage" is a separate id from "XCircle", although the names are close.
        /// </summary>
        public static readonly ResourceKey CircleXImageKey = new ComponentResourceKey(typeof(CommonIcons), "CircleXImage");

        /// <summary>
        /// Legacy zoom images. They are distinct from the ActionZoomIn and ActionZoomOut keys.
        /// </summary>
        public static readonly ResourceKey ZoomOutImageKey = new ComponentResourceKey(typeof(CommonIcons), "ZoomOutImage");

        /// <summary>
        /// This is the zoom-in counterpart to ZoomOutImageKey.
        /// </summary>
        public static readonly ResourceKey ZoomInImageKey = new ComponentResourceKey(typeof(CommonIcons), "ZoomInImage");

        /// <summary>
        /// This is a deprecated button style, distinct from SupportButtonStyleKey and
        /// SimpleShellSupportButtonStyleKey.
        /// </summary>
        public static readonly ResourceKey SimpleSupportButtonStyleKey = new ComponentResourceKey(typeof(CommonIcons), "SimpleSupportButtonStyle"); // this is not an icon at all, this is a deprecated style

        /// <summary>
        /// Legacy expand icon. It is distinct from AddonExpandIconKey.
        /// </summary>
        public static readonly ResourceKey ExpandIconKey = new ComponentResourceKey(typeof(CommonIcons), "ExpandIcon");

        /// <summary>
        /// Legacy collapse icon. It is distinct from AddonCollapseIconKey.
        /// </summary>
        public static readonly ResourceKey CollapseIconKey = new ComponentResourceKey(typeof(CommonIcons), "CollapseIcon");

        /// <summary>
        /// From here on, the field names have no "Key" suffix. The ids equal the field names
        /// exactly.
        /// </summary>
        public static readonly ResourceKey ExclamationCircleRed = new ComponentResourceKey(typeof(CommonIcons), "ExclamationCircleRed");

        /// <summary>
        /// This id equals the field name.
        /// </summary>
        public static readonly ResourceKey CloseCircleRed = new ComponentResourceKey(typeof(CommonIcons), "CloseCircleRed");

        /// <summary>
        /// Amber circle variant, with the id equal to the field name.
        /// </summary>
        public static readonly ResourceKey ExclamationCircleAmber = new ComponentResourceKey(typeof(CommonIcons), "ExclamationCircleAmber");

        /// <summary>
        /// This one is a triangle, not a circle, with the id equal to the field name.
        /// </summary>
        public static readonly ResourceKey ExclamationTriangleAmber = new ComponentResourceKey(typeof(CommonIcons), "ExclamationTriangleAmber");

        /// <summary>
        /// Amber info variant. It is separate from InfoCircleBlue.
        /// </summary>
        public static readonly ResourceKey InfoCircleAmber = new ComponentResourceKey(typeof(CommonIcons), "InfoCircleAmber");

        /// <summary>
        /// This id equals the field name.
        /// </summary>
        public static readonly ResourceKey PostActionCircleAmber = new ComponentResourceKey(typeof(CommonIcons), "PostActionCircleAmber");

        /// <summary>
        /// This id equals the field name.
        /// </summary>
        public static readonly ResourceKey AsteriskCircleAmber = new ComponentResourceKey(typeof(CommonIcons), "AsteriskCircleAmber");

        /// <summary>
        /// Blue info variant. It is separate from InfoCircleAmber.
        /// </summary>
        public static readonly ResourceKey InfoCircleBlue = new ComponentResourceKey(typeof(CommonIcons), "InfoCircleBlue");

        /// <summary>
        /// This id equals the field name.
        /// </summary>
        public static readonly ResourceKey HelpCircleBlue = new ComponentResourceKey(typeof(CommonIcons), "HelpCircleBlue");

        #endregion icons that are deprecated, moved from PortalDynamics styles
    }
}
