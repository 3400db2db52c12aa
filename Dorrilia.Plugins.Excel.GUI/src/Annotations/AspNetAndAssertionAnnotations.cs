using System;

// ReSharper disable InheritdocConsiderUsage
// ReSharper disable UnusedMember.Global
// ReSharper disable MemberCanBePrivate.Global
// ReSharper disable UnusedAutoPropertyAccessor.Global
// ReSharper disable IntroduceOptionalParameters.Global
// ReSharper disable MemberCanBeProtected.Global
// ReSharper disable InconsistentNaming

namespace Dorrilia.Plugins.Excel.GUI.Annotations
{
  /// <summary>
  /// ASP.NET MVC attribute. Indicates that a parameter is an MVC master page.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class AspMvcMasterAttribute : Attribute;


  /// <summary>
  /// ASP.NET MVC attribute. Indicates that a parameter is an MVC model type. Use this attribute
  /// for custom wrappers similar to
  /// <c>System.Web.Mvc.Controller.View(String, Object)</c>.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class AspMvcModelTypeAttribute : Attribute;


  /// <summary>
  /// ASP.NET MVC attribute. If applied to a parameter, indicates that the parameter is an MVC partial view.
  /// If applied to a method, the MVC partial view name is calculated implicitly from the context.
  /// Use this attribute for custom wrappers similar to
  /// <c>System.Web.Mvc.Html.RenderPartialExtensions.RenderPartial(HtmlHelper, String)</c>.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
  public sealed class AspMvcPartialViewAttribute : Attribute;


  /// <summary>
  /// ASP.NET MVC attribute. Allows disabling inspections for MVC views within a class or a method.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
  public sealed class AspMvcSuppressViewErrorAttribute : Attribute;


  /// <summary>
  /// ASP.NET MVC attribute. Indicates that a parameter is an MVC display template.
  /// Use this attribute for custom wrappers similar to
  /// <c>System.Web.Mvc.Html.DisplayExtensions.DisplayForModel(HtmlHelper, String)</c>.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class AspMvcDisplayTemplateAttribute : Attribute;


  /// <summary>
  /// ASP.NET MVC attribute. Indicates that a parameter is an MVC editor template.
  /// Use this attribute for custom wrappers similar to
  /// <c>System.Web.Mvc.Html.EditorExtensions.EditorForModel(HtmlHelper, String)</c>.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class AspMvcEditorTemplateAttribute : Attribute;


  /// <summary>
  /// ASP.NET MVC attribute. Indicates that a parameter is an MVC template.
  /// Use this attribute for custom wrappers similar to
  /// <c>System.ComponentModel.DataAnnotations.UIHintAttribute(System.String)</c>.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class AspMvcTemplateAttribute : Attribute;


  /// <summary>
  /// ASP.NET MVC attribute. If applied to a parameter, indicates that the parameter
  /// is an MVC view.  If applied to a method, the MVC view name is calculated implicitly
  /// from the context. Use this attribute for custom wrappers similar to
  /// <c>System.Web.Mvc.Controller.View(Object)</c>.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
  public sealed class AspMvcViewAttribute : Attribute;


  /// <summary>
  /// ASP.NET MVC attribute. When applied to a parameter of an attribute,
  /// indicates that this parameter is an MVC view component name.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class AspMvcViewComponentAttribute : Attribute;


  /// <summary>
  /// ASP.NET MVC attribute. When applied to a parameter of an attribute,
  /// indicates that this parameter is an MVC view component view.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
  public sealed class AspMvcViewComponentViewAttribute : Attribute;


  /// <summary>
  /// ASP.NET MVC attribute. When applied to a parameter of an attribute,
  /// indicates that this parameter is an MVC action name.
  /// </summary>
  /// <example><code>
  /// [ActionName("Foo")]
  /// public ActionResult Login(string returnUrl) {
  ///   ViewBag.ReturnUrl = Url.Action("Foo"); // OK
  ///   return RedirectToAction("Bar"); // Error: Cannot resolve action
  /// }
  /// </code></example>
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
  public sealed class AspMvcActionSelectorAttribute : Attribute;


  /// <summary>
  /// Razor attribute. Indicates that a parameter or a method is a Razor section.
  /// Use this attribute for custom wrappers similar to
  /// <c>System.Web.WebPages.WebPageBase.RenderSection(String)</c>.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method)]
  public sealed class RazorSectionAttribute : Attribute;

  /// <summary>
  /// Indicates that the marked method can be used in a LINQ expression.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method)]
  public sealed class LinqTunnelAttribute : Attribute;

  /// <summary>
  /// Indicates how a method, constructor invocation or property access
  /// over a collection type affects the contents of the collection.
  /// </summary>
  [AttributeUsage(
    AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property)]
  public sealed class CollectionAccessAttribute(CollectionAccessType collectionAccessType) : Attribute
  {
    /// <summary>
    /// Fixed by the constructor argument; the private setter leaves no way to change it afterwards.
    /// Like every marker in this file, the attribute has no run-time behavior of its own and only
    /// records the value in metadata for code-analysis tools.
    /// </summary>
    public CollectionAccessType CollectionAccessType { get; private set; } = collectionAccessType;
  }

  /// <summary>
  /// Indicates that the marked method is an assertion method, i.e. it halts the control flow
  /// if one of the conditions is satisfied. The condition parameter is marked by
  /// <see cref="AssertionConditionAttribute" />.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method)]
  public sealed class AssertionMethodAttribute : Attribute;


  /// <summary>
  /// Indicates the condition parameter of the assertion method.
  /// The method itself should be marked by <see cref="AssertionMethodAttribute" /> attribute.
  /// The mandatory argument of the attribute is the assertion type.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class AssertionConditionAttribute(
    AssertionConditionType conditionType) : Attribute
  {
    /// <summary>
    /// Set only from the constructor argument. Analysis tools read this value to decide which
    /// condition on the marked parameter ends control flow; nothing is checked at run time.
    /// </summary>
    public AssertionConditionType ConditionType { get; private set; } = conditionType;
  }

  /// <summary>
  /// Indicates that the marked method unconditionally terminates control flow execution.
  /// For example, it could unconditionally throw an exception.
  /// </summary>
  [Obsolete("Use [ContractAnnotation('=> halt')] instead")]
  [AttributeUsage(AttributeTargets.Method)]
  public sealed class TerminatesProgramAttribute : Attribute;

  /// <summary>
  /// Indicates that the marked parameter is not enumerated by the method,
  /// which suppresses warnings about multiple enumeration of that parameter.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class NoEnumerationAttribute : Attribute;

  /// <summary>
  /// Indicates that the marked parameter is a regular expression pattern.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class RegexPatternAttribute : Attribute;

  /// <summary>
  /// Prevents the Member Reordering feature from reordering the fields in a type marked with this attribute.
  /// </summary>
  /// <remarks>
  /// This attribute is ignored by the compiler: it does not influence compilation in any way.
  /// </remarks>
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum |
    AttributeTargets.Interface)]
  public sealed class NoReorderAttribute : Attribute;

  /// <summary>
  /// Indicates that class is an implementation of ItemsControl which generates items from item template.
  /// The attribute affects "Convert to ItemsControl" context action.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class)]
  public sealed class XamlItemsControlAttribute : Attribute;

  /// <summary>
  /// Indicates that a property of an ItemsControl implementation holds the binding
  /// applied to the generated items.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property)]
  public sealed class XamlItemBindingOfItemsControlAttribute : Attribute;

  /// <summary>
  /// ASP.NET attribute. Indicates that a method is an ASP.NET data field getter/setter and designates
  /// the method as data accessor. Use this attribute for custom wrappers similar to
  /// <c>System.Web.UI.DataBinder.Eval(Object, String)</c>.
  /// </summary>
  /// <example><code>
  /// <![CDATA[
  /// <%#: Item.DataItem %> <!-- No warnings -->
  /// <%#: Item.Data %> <!-- Warning: 'Item' does not have public member named 'Data' -->
  /// ]]></code>
  /// </example>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
  public sealed class AspDataFieldAttribute : Attribute;


  /// <summary>
  /// ASP.NET attribute. Indicates that an expression is an ASP.NET data field getter/setter and
  /// designates the method as data accessor. Use this attribute for custom wrappers similar to
  /// <c>System.Web.UI.DataBinder.Eval(Object, String)</c>.
  /// </summary>
  /// <example><code>
  /// <![CDATA[
  /// <%#:"Item.DataItem" %> <!-- No warnings -->
  /// <%#:"Item.Data" %> <!-- Warning: 'Item' does not have public member named 'Data' -->
  /// ]]></code>
  /// </example>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
  public sealed class AspDataFieldsAttribute : Attribute;

  /// <summary>
  /// ASP.NET attribute. Indicates that a property contains the name of a method.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property)]
  public sealed class AspMethodPropertyAttribute : Attribute;

  /// <summary>
  /// ASP.NET attribute. Indicates that a property contains ASP.NET type value.
  /// </summary>
  /// <example><code>
  /// <![CDATA[
  /// <asp:Repeater DataSourceType="MyTestABC.TestC" /> <!-- Warning: Cannot resolve type 'MyTestABC.TestC' -->
  /// ]]></code>
  /// </example>
  [AttributeUsage(AttributeTargets.Property)]
  public sealed class AspTypePropertyAttribute : Attribute
  {
    /// <summary>
    /// Has no default: the only constructor takes the flag, so every use of the attribute has to
    /// state it.
    /// </summary>
    public bool CreateConstructorReferences { get; private set; }

    /// <summary>
    /// Because this is the only constructor, applying the attribute with no argument does not
    /// compile.
    /// </summary>
    public AspTypePropertyAttribute(bool createConstructorReferences) =>
      this.CreateConstructorReferences = createConstructorReferences;
  }

  /// <summary>
  /// Razor attribute. Indicates that a method is a Razor helper method.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method)]
  public sealed class RazorHelperCommonAttribute : Attribute;


  /// <summary>
  /// Razor attribute. Indicates that a property is a template that should be rendered inside
  /// <c>HTML</c> tag.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property)]
  public sealed class RazorLayoutAttribute : Attribute;

  /// <summary>
  /// Razor attribute. Indicates that a method is a Razor literal writer. On a literal element of
  /// the method AST node there is no markup rendered by the Razor engine. The first string literal
  /// argument of the method is the literal text. The subsequent tokens are types and variable
  /// names to be rendered with the object formatter.
  /// </summary>
  /// <example><code>
  /// MyWriteLiteralMethod("Hello, World");
  /// MyWriteLiteralMethod("Hello, ", Model.Name, "!");
  /// </code></example>
  [AttributeUsage(AttributeTargets.Method)]
  public sealed class RazorWriteLiteralMethodAttribute : Attribute;


  /// <summary>
  /// Razor attribute. Indicates that a method is a Razor markup writer. Razor <c>{{</c> character
  /// is interpreted as a markup opening brace, when processing an expression passed to the
  /// <c>RazorWriteAttribute</c>-marked method parameter.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method)]
  public sealed class RazorWriteMethodAttribute : Attribute;


  /// <summary>
  /// Razor attribute. Indicates that a parameter is a Razor markup. Razor <c>{{</c> character
  /// is interpreted as a markup opening brace, when processing an expression passed to the
  /// <c>RazorWriteAttribute</c>-marked parameter.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class RazorWriteMethodParameterAttribute : Attribute;
}
