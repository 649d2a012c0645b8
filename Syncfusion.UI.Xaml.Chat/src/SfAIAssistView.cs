using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Syncfusion.Windows.Shared;

namespace Syncfusion.UI.Xaml.Chat
{
    /// <summary>
    /// Represents an AI assist view that contains collection of <see cref="IMessage"/>.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The AI assist view is capable of displaying <see cref="IMessage"/> in a variety of built-in types, such as <see cref="ITextMessage"/>, <see cref="IImageMessage"/>, and <see cref="ISystemMessage"/>. In addition to these preview types, it also provides support for custom types through the use of the ChatItemTemplate.
    /// </para>
    /// </remarks>

    public class SfAIAssistView : Control
    {
        /// <summary>
        /// Identifies the <see cref="Messages"/> dependency property.
        /// </summary>

        /// <Nonshipping>
        /// <summary>
        /// Identifies the <see cref="Messages"/> dependency property.
        /// </summary>
        /// </Nonshipping>

        public static readonly DependencyProperty MessagesProperty =
          DependencyProperty.Register("Messages", typeof(object), typeof(SfAIAssistView), new PropertyMetadata(null, OnMessageCollectionChanged));

        /// <summary>
        /// Identifies the <see cref="CurrentUser"/> dependency property.
        /// </summary>

        /// <Nonshipping>
        /// <summary>
        /// Identifies the <see cref="CurrentUser"/> dependency property.
        /// </summary>
        /// </Nonshipping>

        public static readonly DependencyProperty CurrentUserProperty =
          DependencyProperty.Register("CurrentUser", typeof(Author), typeof(SfAIAssistView), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="TypingIndicator"/> dependency property.
        /// </summary>

        /// <Nonshipping>
        /// <summary>
        /// Identifies the <see cref="TypingIndicator"/> dependency property.
        /// </summary>
        /// </Nonshipping>

        public static readonly DependencyProperty TypingIndicatorProperty =
          DependencyProperty.Register("TypingIndicator", typeof(TypingIndicator), typeof(SfAIAssistView), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="ShowTypingIndicator"/> dependency property.
        /// </summary>

        /// <Nonshipping>
        /// <summary>
        /// Identifies the <see cref="ShowTypingIndicator"/> dependency property.
        /// </summary>
        /// </Nonshipping>

        public static readonly DependencyProperty ShowTypingIndicatorProperty =
          DependencyProperty.Register("ShowTypingIndicator", typeof(bool), typeof(SfAIAssistView), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="Suggestions "/> dependency property.
        /// </summary>

        /// <Nonshipping>
        /// <summary>
        /// Identifies the <see cref="Suggestions "/> dependency property.
        /// </summary>
        /// </Nonshipping>

        public static readonly DependencyProperty SuggestionsProperty =
          DependencyProperty.Register("Suggestions", typeof(IEnumerable<string>), typeof(SfAIAssistView), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="EditTemplateSelector"/> dependency property.
        /// </summary>
        /// <Nonshipping>
        /// <summary>
        /// Identifies the <see cref="EditTemplateSelector"/> dependency property.
        /// </summary>
        /// </Nonshipping>
        public static readonly DependencyProperty EditTemplateSelectorProperty =
            DependencyProperty.Register("EditTemplateSelector", typeof(DataTemplateSelector), typeof(SfAIAssistView), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="ViewTemplateSelector"/> dependency property.
        /// </summary>
        /// <Nonshipping>
        /// <summary>
        /// Identifies the <see cref="ViewTemplateSelector"/> dependency property.
        /// </summary>
        /// </Nonshipping>

        public static readonly DependencyProperty ViewTemplateSelectorProperty =
            DependencyProperty.Register("ViewTemplateSelector", typeof(DataTemplateSelector), typeof(SfAIAssistView), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="IsMessageEditable"/> dependency property.
        /// </summary>

        /// <Nonshipping>
        /// <summary>
        /// Identifies the <see cref="IsMessageEditable"/> dependency property.
        /// </summary>
        /// </Nonshipping>

        internal static readonly DependencyProperty IsMessageEditableProperty =
          DependencyProperty.Register("IsMessageEditable", typeof(bool), typeof(SfAIAssistView), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="BannerTemplate"/> dependency property.
        /// </summary>
        /// <Nonshipping>
        /// <summary>
        /// Identifies the <see cref="BannerTemplate"/> dependency property.
        /// </summary>
        /// </Nonshipping>

        public static readonly DependencyProperty BannerTemplateProperty =
            DependencyProperty.Register(nameof(BannerTemplate), typeof(DataTemplate), typeof(SfAIAssistView), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="EnableStopResponding"/> dependency property.
        /// </summary>

        /// <Nonshipping>
        /// <summary>
        /// Identifies the <see cref="EnableStopResponding"/> dependency property.
        /// </summary>
        /// </Nonshipping>

        public static readonly DependencyProperty EnableStopRespondingProperty =
            DependencyProperty.Register(nameof(EnableStopResponding), typeof(bool), typeof(SfAIAssistView), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="StopRespondingCommand"/> dependency property.
        /// </summary>

        /// <Nonshipping>
        /// <summary>
        /// Identifies the <see cref="StopRespondingCommand"/> dependency property.
        /// </summary>
        /// </Nonshipping>

        public static readonly DependencyProperty StopRespondingCommandProperty =
            DependencyProperty.Register(nameof(StopRespondingCommand), typeof(ICommand), typeof(SfAIAssistView), new PropertyMetadata(null));


        /// <summary>
        /// Identifies the <see cref="StopRespondingTemplate"/> dependency property.
        /// </summary>
        /// <Nonshipping>
        /// <summary>
        /// Identifies the <see cref="StopRespondingTemplate"/> dependency property.
        /// </summary>
        /// </Nonshipping>

        public static readonly DependencyProperty StopRespondingTemplateProperty =
            DependencyProperty.Register(nameof(StopRespondingTemplate), typeof(DataTemplate), typeof(SfAIAssistView), new PropertyMetadata(null, OnStopRespondingTemplateChanged));

        /// <summary>
        /// Identifies the <see cref="ResponseToolbarItems"/> dependency property.
        /// </summary>

        /// <Nonshipping>
        /// <summary>
        /// Identifies the <see cref="ResponseToolbarItems"/> dependency property.
        /// </summary>
        /// </Nonshipping>

        public static readonly DependencyProperty ResponseToolbarItemsProperty =
            DependencyProperty.Register(nameof(ResponseToolbarItems), typeof(ObservableCollection<ResponseToolbarItem>), typeof(SfAIAssistView), new PropertyMetadata(null, OnResponseToolbarItemsChanged));

        /// <summary>
        /// Identifies the <see cref="IsResponseToolbarVisible"/> dependency property.
        /// </summary>
        /// <Nonshipping>
        /// <summary>
        /// Identifies the <see cref="IsResponseToolbarVisible"/> dependency property.
        /// </summary>
        /// </Nonshipping>

        public static readonly DependencyProperty IsResponseToolbarVisibleProperty =
            DependencyProperty.Register(nameof(IsResponseToolbarVisible), typeof(bool), typeof(SfAIAssistView), new PropertyMetadata(true, ResponseToolbarVisibleChanged));

        /// <summary>
        /// Identifies the <see cref="IsInputToolbarVisible"/> dependency property.
        /// </summary>
        /// <Nonshipping>
        /// <summary>
        /// Identifies the <see cref="IsInputToolbarVisible"/> dependency property.
        /// </summary>
        /// </Nonshipping>
        public static readonly DependencyProperty IsInputToolbarVisibleProperty =
            DependencyProperty.Register(nameof(IsInputToolbarVisible), typeof(bool), typeof(SfAIAssistView), new PropertyMetadata(false, OnInputToolbarPropertyChanges));

        /// <summary>
        /// Identifies the <see cref="InputToolbarItems"/> dependency property.
        /// </summary>
        /// <Nonshipping>
        /// <summary>
        /// Identifies the <see cref="InputToolbarItems"/> dependency property.
        /// </summary>
        /// </Nonshipping>

        public static readonly DependencyProperty InputToolbarItemsProperty =
            DependencyProperty.Register(nameof(InputToolbarItems), typeof(ObservableCollection<InputToolbarItem>), typeof(SfAIAssistView), new PropertyMetadata(null, OnInputToolbarItemsChanged));

        /// <summary>
        /// Identifies the <see cref="InputToolbarPosition"/> dependency property.
        /// </summary>
        /// <Nonshipping>
        /// <summary>
        /// Identifies the <see cref="InputToolbarPosition"/> dependency property.
        /// </summary>
        /// </Nonshipping>

        public static readonly DependencyProperty InputToolbarPositionProperty =
            DependencyProperty.Register(nameof(InputToolbarPosition), typeof(ToolbarPosition), typeof(SfAIAssistView), new PropertyMetadata(ToolbarPosition.Left, OnInputToolbarPropertyChanges));

        /// <summary>
        /// Identifies the <see cref="InputToolbarHeaderTemplate"/> dependency property.
        /// </summary>
        /// <Nonshipping>
        /// <summary>
        /// Identifies the <see cref="InputToolbarHeaderTemplate"/> dependency property.
        /// </summary>
        /// </Nonshipping>

        public static readonly DependencyProperty InputToolbarHeaderTemplateProperty =
            DependencyProperty.Register(nameof(InputToolbarHeaderTemplate), typeof(DataTemplate), typeof(SfAIAssistView), new PropertyMetadata(null));

        /// <summary>
        /// Template parts stay null until OnApplyTemplate runs. Methods that reach them before then
        /// either check for null or require the template.
        /// </summary>
        ChatItemsView chatItemsControl;
        RichTextBox inputTextBox;
        Button sendButton;
        private Button stopButton;
        internal ContentPresenter stopResponsePresenter;
        bool _isRequestCancelled;

        /// <summary>
        /// Gets or sets the current user of the AI assist view.
        /// </summary>
        /// <value>An <see cref="Author"/> that represents the current user.</value>
        /// <remarks>
        /// The current user will be the sender of the generated messages.
        /// </remarks>

        public Author CurrentUser
        {
            get { return (Author)GetValue(CurrentUserProperty); }
            set { SetValue(CurrentUserProperty, value); }
        }

        /// <summary>
        /// Gets or sets the collection of messages to be displayed.
        /// </summary>
        /// <remarks>
        /// The collection of messages can contain a wide variety types of messages, including <see cref="ITextMessage"/>, and <see cref="IImageMessage"/>.
        /// </remarks>

        public object Messages
        {
            get { return GetValue(MessagesProperty); }
            set { SetValue(MessagesProperty, value); }
        }

        /// <summary>
        /// Gets or sets the <see cref="TypingIndicator"/> that need to be shown in AI AssistView.
        /// </summary>
        /// <value>An <see cref="TypingIndicator"/> that represents the typingIndicator to be shown.</value>
        /// <example>
        /// # [MainPage.xaml](#tab/tabid-2)
        /// The following example shows how to assign AI AssistView with <see cref="TypingIndicator"/>.
        ///
        /// ```

        /// <chat:SfAIAssistView
        ///         TypingIndicator="{StaticResource TypingIndicator}"/>

        /// ```
        ///
        ///
        ///
        /// # [MainPage.xaml.cs](#tab/tabid-1)
        /// ```
        /// TypingIndicator typingIndicator = new TypingIndicator()
        ///    {
        ///        Author = new Author()
        ///        {
        ///            Name = "Consultant"
        ///        },
        ///        DotStyle = new Style()
        ///        {
        ///            TargetType = typeof(Ellipse),
        ///            Setters =
        ///        {
        ///           new Setter(Ellipse.AnimationStartDelayProperty, TimeSpan.FromMilliseconds(500))
        ///        }
        ///        },
        ///        AnimationDuration = new Duration(TimeSpan.FromMilliseconds(1000)),
        ///        IsActive = ShowTypingIndicator,
        ///    }
        ///    this.DataContext = new
        ///    {
        ///      TypingIndicator = typingIndicator,
        ///      ShowTypingIndicator = ShowTypingIndicator
        ///    }
        /// ```
        /// ***
        /// </example>

        public TypingIndicator TypingIndicator
        {
            get { return (TypingIndicator)GetValue(TypingIndicatorProperty); }
            set { SetValue(TypingIndicatorProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether it shows the <see cref="TypingIndicator"/> in the AI AssistView.
        /// </summary>
        /// <value>If <c>true</c>, typingIndicator is displayed; otherwise <c>false</c>.</value>
        /// <example>
        /// ```
        /// chat:SfAIAssistView.ShowTypingIndicator = "true"
        /// ```
        /// </example>

        public bool ShowTypingIndicator
        {
            get { return (bool)GetValue(ShowTypingIndicatorProperty); }
            set { SetValue(ShowTypingIndicatorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the collection of suggestions to be displayed in the SuggestionsViewer.
        /// </summary>
        /// <value>An <see cref="IEnumerable{String}"/> containing the suggestion strings.</value>
        /// <remarks>
        /// This property allows customization of the suggestions displayed in the SuggestionsViewer.
        /// </remarks>
        /// <example>
        /// ```
        /// chat:SfAIAssistView.Suggestions = "["Suggestion1", "Suggestion2", "Suggestion3"]" // Example JSON array
        /// ```
        /// </example>

        public IEnumerable<string> Suggestions
        {
            get { return (IEnumerable<string>)GetValue(SuggestionsProperty); }
            set { SetValue(SuggestionsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the <see cref="DataTemplateSelector"/> in AI AssistView to display the messages.
        /// </summary>
        /// <value>An implementation of DataTemplateSelector used to choose DataTemplate that represents the template for <see cref="IMessage"/> objects of varied types.</value>
        /// <example>
        /// # [MainPage.xaml](#tab/tabid-2)
        /// The following example shows how to assign chatItemTemplate with <see cref="DataTemplateSelector"/>.
        ///
        /// ```
        /// <chat:SfAIAssistView
        ///         Messages="{Binding Messages}"
        ///         EditTemplateSelector="{StaticResource ChatTemplateSelector}"
        ///         ViewTemplateSelector="{StaticResource ChatTemplateSelector}">
        /// ```
        ///
        ///
        ///
        /// # [MainPage.xaml.cs](#tab/tabid-1)
        /// ```
        /// public class ChatTemplateSelectors : DataTemplateSelector
        ///    {
        ///        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        ///        {
        ///            return DataTemplateItem;
        ///        }
        ///        public DataTemplate DataTemplateItem { get; set; }
        ///    }
        ///
        /// ```
        /// ***
        /// </example>

        public DataTemplateSelector EditTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(EditTemplateSelectorProperty); }
            set { SetValue(EditTemplateSelectorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the <see cref="DataTemplateSelector"/> in AI AssistView to display the messages.
        /// </summary>
        /// <value>An implementation of DataTemplateSelector used to choose DataTemplate that represents the template for <see cref="IMessage"/> objects of varied types.</value>
        /// <example>
        /// # [MainPage.xaml](#tab/tabid-2)
        /// The following example shows how to assign chatItemTemplate with <see cref="DataTemplateSelector"/>.
        ///
        /// ```
        /// <chat:SfAIAssistView
        ///         Messages="{Binding Messages}"
        ///         ViewTemplateSelector="{StaticResource ChatTemplateSelector}">
        /// ```
        ///
        ///
        ///
        /// # [MainPage.xaml.cs](#tab/tabid-1)
        /// ```
        /// public class ChatTemplateSelectors : DataTemplateSelector
        ///    {
        ///        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        ///        {
        ///            return DataTemplateItem;
        ///        }
        ///        public DataTemplate DataTemplateItem { get; set; }
        ///    }
        ///
        /// ```
        /// ***
        /// </example>

        public DataTemplateSelector ViewTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(ViewTemplateSelectorProperty); }
            set { SetValue(ViewTemplateSelectorProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether we can edit the prompt from the SfAIAssistView.
        /// </summary>
        /// <remarks>When enabling Editable, user can edit the messages via the edit icon in hovered state of the message item.</remarks>

        internal bool IsMessageEditable
        {
            get { return (bool)GetValue(IsMessageEditableProperty); }
            set { SetValue(IsMessageEditableProperty, value); }
        }

        /// <summary>
        /// Gets or sets a <see cref="DataTemplate"/> in AI AssistView to define the banner. It is a banner where you can present information in card view.
        /// </summary>
        /// <example>
        /// # [MainPage.xaml](#tab/tabid-2)
        /// The following example shows how to add banners to SfAIAssistView for displaying content in each chat item.
        ///
        /// ```
        ///
        ///                     <chat:SfChat.ResponseToolbarItems>
        ///                          <chat:ResponseToolbarItem Header="More actions" Index="4">
        ///                              <chat:ResponseToolbarItem.ItemTemplate >
        ///                                   <DataTemplate>
        ///                                        <Button Style="{StaticResource btnStyle}"
        ///                                              Command="{Binding ElementName=responseToolbarItem,Path=DataContext.RelatedProjectCommand}"
        ///                                              CommandParameter="{Binding .}">
        ///                                        <chat:SfChat.BannerTemplate>
        ///                                            <DataTemplate>
        ///                                                <Border Padding="0,2" d:DesignWidth="150" RenderTransformOrigin="0.5,0.5"  Width="200">
        ///                                                   <Border.RenderTransform>
        ///                                                   <TransformGroup>
        ///                                                     <ScaleTransform/>
        ///                                                     <SkewTransform/>
        ///                                                     <RotateTransform/>
        ///                                                     <TranslateTransform/>
        ///                                                  </TransformGroup>
        ///                                                 </Border.RenderTransform>
        ///                                               <StackPanel Orientation="Horizontal">
        ///                                                   <TextBlock Text="&#xEC3D;"
        ///                                                       FontSize="{Binding FontSize}"
        ///                                                       FontWeight="{Binding FontWeight}"
        ///                                                       FontStretch="{Binding FontStretch}"
        ///                                                       FontFamily="{Binding FontFamily}"
        ///                                                       Foreground="{Binding Foreground}"
        ///                                                       HorizontalAlignment="Center"
        ///                                                       VerticalAlignment="Center"></TextBlock>
        ///                                                    <TextBlock Margin="5,0,0,0"
        ///                                                               Text="Related Project"
        ///                                                               FontSize="{Binding FontSize}"
        ///                                                               Height="{Binding FontSize}"
        ///                                                               FontWeight="{Binding FontWeight}"
        ///                                                               FontStretch="{Binding FontStretch}"
        ///                                                               FontFamily="{Binding FontFamily}"
        ///                                                               Foreground="{Binding Foreground}"/>
        ///                                                 </StackPanel>
        ///                                            </Border>
        ///                                         </DataTemplate>
        ///                                      </chat:SfChat.BannerTemplate>
        ///                                  </Button>
        ///                              </DataTemplate>
        ///                          </chat:ResponseToolbarItem.ItemTemplate>
        ///                     </chat:ResponseToolbarItem>
        ///                 </chat:SfChat.ResponseToolbarItems>

        /// ```
        ///
        ///
        /// # [MainPage.xaml.cs](#tab/tabid-1)
        /// ```
        /// Add the highlighted code snippet in below button command function.
        ///
        /// [MainPage.xaml.cs]
        ///   relatedProject Command
        /// private void OnRelatedProjectCommand()
        /// {
        ///    rpanel.Visibility = System.Windows.Visibility.Visible;
        /// }
        /// ```
        /// ***
        /// </example>

        public DataTemplate BannerTemplate
        {
            get { return (DataTemplate)GetValue(BannerTemplateProperty); }
            set { SetValue(BannerTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to allow stopping response generation within AI AssistView.
        /// </summary>
        /// <value> If <c>true</c>, can stop. Otherwise <c>false</c>.</value>
        /// <example>
        /// ```
        /// chat:SfAIAssistView.EnableStopResponding="False";
        /// ```
        /// </example>

        public bool EnableStopResponding
        {
            get { return (bool)GetValue(EnableStopRespondingProperty); }
            set { SetValue(EnableStopRespondingProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Command that is invoked when the user requests to stop responding within the SfAIAssistView.
        /// </summary>
        /// <value>An implementation of ICommand satisfies the requirement.</value>
        /// <example>
        /// # [MainPage.xaml](#tab/tabid-2)
        /// The following example shows how to assign StopRespondingCommand.
        ///
        /// ```
        /// <chat:SfAIAssistView StopRespondingCommand="{Binding StopRespondingCommand}"
        ///                  SuggestionsViewerMaximumSuggestionSize="5">
        /// ```
        ///
        ///
        /// # [MainPage.xaml.cs](#tab/tabid-1)
        /// ```
        /// StopRespondingCommand = new MockRelayCommand(param=> OnStopRespondingCommand();
        /// private void OnStopRespondingCommand
        ///     {
        ///         //implement desired functionality
        ///     }
        /// ***
        ///     ```
        /// </example>

        public ICommand StopRespondingCommand
        {
            get { return (ICommand)GetValue(StopRespondingCommandProperty); }
            set { SetValue(StopRespondingCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the <see cref="DataTemplate"/> to customize the stop respond button in AI AssistView.
        /// </summary>
        /// <example>
        /// # [MainPage.xaml](#tab/tabid-2)
        /// The following example shows how to customize stop responding.
        /// <!--
        /// ```
        /// <chat:SfAIAssistView Grid.Row="0" x:Name="assistView" Margin="0,-40,0,0"
        ///                      Messages="{Binding Messages}"
        ///                      StopGeneration="True"
        ///                      ResponseToolbarItems="{Binding SfView.ResponseToolbarItems}"
        ///                      SuggestionsViewerMaximumSuggestionSize="5"
        ///                      StopRespondingCommand="{Binding StopRespondingCommand}"
        ///                      ShowTypingIndicator="{Binding ShowTypingIndicator}"
        ///                      Suggestions="{Binding Suggestions}">
        ///                <chat:SfAIAssistView.StopRespondingTemplate>
        ///                      <DataTemplate>
        ///                          <StackPanel Orientation="Horizontal">
        ///                                  <TextBlock Text="&#xE6EA;" FontSize="15" Foreground="White" Margin="2,0,5,0" HorizontalAlignment="Center"
        ///                                  VerticalAlignment="Center" FontFamily="{StaticResource FontIcon}"/>
        ///                              <TextBlock Text="Stop Generating" FontSize="14" Foreground="White" HorizontalAlignment="Center"
        ///                              VerticalAlignment="Center" FontFamily="{StaticResource FontIcon}"/>
        ///                          </StackPanel>
        ///                      </DataTemplate>
        ///                  </chat:SfAIAssistView.StopRespondingTemplate>
        ///        </chat:SfAIAssistView>
        /// ```
        /// -->
        /// # [MainPage.xaml.cs](#tab/tabid-1)
        /// ```
        /// SfView.Messages = Messages;
        /// ```
        /// ***
        /// </example>

        public DataTemplate StopRespondingTemplate
        {
            get { return (DataTemplate)GetValue(StopRespondingTemplateProperty); }
            set { SetValue(StopRespondingTemplateProperty, value); }
        }

        /// <summary>
        /// A collection of buttons that defines its behavior for the response toolbar.
        /// </summary>
        /// <value>An <see cref="ObservableCollection{ToolbarItem}" /> that represents the toolbar buttons that are visible for responses.</value>
        /// <example>
        /// # [MainPage.xaml](#tab/tabid-2)
        /// The following example shows how to initialize toolbar items.
        ///
        /// ```
        /// <chat:SfAIAssistView.ResponseToolbarItems>
        ///      <chat:ResponseToolbarItem Header="More actions" Index="4">
        ///          <chat:ResponseToolbarItem.ItemTemplate >
        ///              <DataTemplate>
        ///                  <Button Style="{StaticResource btnStyle}"
        ///                          Command="{Binding ElementName=responseToolbarItem,Path=DataContext.RelatedProjectCommand}"
        ///                          CommandParameter="{Binding .}">
        ///                  <chat:SfAIAssistView.BannerTemplate>
        ///                                    <DataTemplate>
        ///                                        <Border Padding="0,2" d:DesignWidth="150" RenderTransformOrigin="0.5,0.5"  Width="200">
        ///                                            <Border.RenderTransform>
        ///                                                <TransformGroup>
        ///                                                    <ScaleTransform/>
        ///                                                    <SkewTransform/>
        ///                                                    <RotateTransform/>
        ///                                                    <TranslateTransform/>
        ///                                                </TransformGroup>
        ///                                            </Border.RenderTransform>
        ///                                            <StackPanel Orientation="Horizontal">
        ///                                                <TextBlock Text="&#xEC3D;"
        ///                                                           FontSize="{Binding FontSize}"
        ///                                                           FontWeight="{Binding FontWeight}"
        ///                                                           FontStretch="{Binding FontStretch}"
        ///                                                           FontFamily="{Binding FontFamily}"
        ///                                                           Foreground="{Binding Foreground}"
        ///                                                           HorizontalAlignment="Center"
        ///                                                           VerticalAlignment="Center"></TextBlock>
        ///                                                <TextBlock Margin="5,0,0,0"
        ///                                                           Text="Related Project"
        ///                                                           FontSize="{Binding FontSize}"
        ///                                                           Height="{Binding FontSize}"
        ///                                                           FontWeight="{Binding FontWeight}"
        ///                                                           FontStretch="{Binding FontStretch}"
        ///                                                           FontFamily="{Binding FontFamily}"
        ///                                                           Foreground="{Binding Foreground}"/>
        ///                                            </StackPanel>
        ///                                        </Border>
        ///                                    </DataTemplate>
        ///                    </chat:SfAIAssistView.BannerTemplate>
        ///                  </Button>
        ///              </DataTemplate>
        ///          </chat:ResponseToolbarItem.ItemTemplate>
        ///     </chat:ResponseToolbarItem>
        /// </chat:SfAIAssistView.ResponseToolbarItems>
        /// ```
        ///
        ///
        /// # [MainPage.xaml.cs](#tab/tabid-1)
        /// ```
        /// SfView.ResponseToolbarItems = new ObservableCollection<ResponseToolbarItem>()
        /// {
        ///  new ResponseToolbarItem(){ItemType= ToolBarItemType.Refresh,Tooltip="Regenerate"},
        ///  new ResponseToolbarItem(){ItemType= ToolBarItemType.ThumbsUp,Tooltip="LikeDislike",IsLiked=false},
        ///  new ResponseToolbarItem(){ItemType= ToolBarItemType.ThumbsDown,Tooltip="LikeDislike",IsLiked=false},
        ///  new ResponseToolbarItem() {ItemType= ToolBarItemType.MenuToggleButton,Header="More actions",ItemTemplate = (DataTemplate)FindResource("responseToolbarItem"),  Index = 4 },
        ///                };
        /// #region RelatedProject Command
        /// RelatedProjectCommand = new MockRelayCommand(param => OnRelatedProjectCommand());
        /// #endregion
        /// #region 5.Recommended For Team plugin
        /// private void OnRelatedProjectCommand()
        /// {
        ///   rpanel.Visibility = System.Windows.Visibility.Visible;
        /// }
        /// #endregion
        /// public ICommand RelatedProjectCommand { get; set; }
        /// ```
        /// </example>

        public ObservableCollection<ResponseToolbarItem> ResponseToolbarItems
        {
            get { return (ObservableCollection<ResponseToolbarItem>)GetValue(ResponseToolbarItemsProperty); }
            set { SetValue(ResponseToolbarItemsProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user can interact with the response toolbar.
        /// </summary>
        /// <value> If <c>true</c>, can interact with the responseToolbar. Otherwise <c>false</c>.</value>

        public bool IsResponseToolbarVisible
        {
            get { return (bool)GetValue(IsResponseToolbarVisibleProperty); }
            set { SetValue(IsResponseToolbarVisibleProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user can interact with the input toolbar.
        /// </summary>
        /// <value> If <c>true</c>, can interact with the input toolbar. Otherwise <c>false</c>.</value>

        public bool IsInputToolbarVisible
        {
            get { return (bool)GetValue(IsInputToolbarVisibleProperty); }
            set { SetValue(IsInputToolbarVisibleProperty, value); }
        }

        /// <summary>
        /// Gets or sets a collection of <see cref="InputToolbarItem"/> that will display on the maximum section of the  input View.
        /// </summary>
        /// <value>A <see cref="ObservableCollection{InputToolbarItem}"/> that represents the toolbar buttons that are visible for InputToolbar.</value>
        /// <example>
        /// # [MainPage.xaml](#tab/tabid-2)
        /// The following example shows how to initialize input toolbar items.
        ///
        /// ```
        /// <chat:SfAIAssistView.InputToolbarItems>
        ///     <chat:InputToolbarItem ItemType="Toggle" IsLiked="True" Tooltip="Thinking" Index="0">
        ///         <chat:InputToolbarItem.ItemTemplate>
        ///              <DataTemplate>
        ///                   <StackPanel Orientation="Horizontal">
        ///                        <TextBlock Text="&#xE9AA;"
        ///                                       FontSize="{Binding FontSize}"
        ///                                       FontWeight="{Binding FontWeight}"
        ///                                       FontStretch="{Binding FontStretch}"
        ///                                       FontFamily="{Binding FontFamily}"
        ///                                       Foreground="CornflowerBlue" Margin="5,0,2,0"
        ///                                       HorizontalAlignment="Center"
        ///                                       VerticalAlignment="Center"></TextBlock>
        ///                        <TextBlock Text="Thinking"
        ///                                       FontSize="{Binding FontSize}"
        ///                                       Height="{Binding FontSize}"
        ///                                       FontWeight="{Binding FontWeight}"
        ///                                       FontStretch="{Binding FontStretch}"
        ///                                       FontFamily="{Binding FontFamily}"
        ///                                       Foreground="Black"/>
        ///                   </StackPanel>
        ///              </DataTemplate>
        ///         </chat:InputToolbarItem.ItemTemplate>
        ///     </chat:InputToolbarItem>
        ///
        ///     <chat:InputToolbarItem x:Name="ItemTemplate" ItemType="Command" Tooltip="Add from Content library" HorizontalAlignment="Stretch">
        ///         <chat:InputToolbarItem.ItemTemplate>
        ///             <DataTemplate>
        ///                 <Button Style="{StaticResource btnStyle}"
        ///                             Command="{Binding DataContext.RelatedProjectCommand,  ElementName=assistView}"
        ///                             CommandParameter="{Binding .}">
        ///                     <StackPanel Orientation="Horizontal">
        ///                         <TextBlock Text="&#xE9E5;"
        ///                                       FontSize="{Binding FontSize}"
        ///                                       FontWeight="{Binding FontWeight}"
        ///                                       FontStretch="{Binding FontStretch}"
        ///                                       FontFamily="{Binding FontFamily}"
        ///                                       Foreground="{Binding Foreground}" Margin="5,0,2,0"
        ///                                       HorizontalAlignment="Center"
        ///                                       VerticalAlignment="Center"></TextBlock>
        ///                         <TextBlock Margin="5,0,0,0"
        ///                                       Text="Add from Content library"
        ///                                       FontSize="{Binding FontSize}"
        ///                                       Height="{Binding FontSize}"
        ///                                       FontWeight="{Binding FontWeight}"
        ///                                       FontStretch="{Binding FontStretch}"
        ///                                       FontFamily="{Binding FontFamily}"
        ///                                       Foreground="{Binding Foreground}"/>
        ///                     </StackPanel>
        ///                 </Button>
        ///             </DataTemplate>
        ///         </chat:InputToolbarItem.ItemTemplate>
        ///     </chat:InputToolbarItem>
        ///
        ///     <chat:InputToolbarItem ItemType="Gallery" Tooltip="Add attachment" Index="1">
        ///         <chat:InputToolbarItem.ItemTemplate>
        ///             <DataTemplate>
        ///                 <Border x:Name="bordfore" BorderThickness="0" Width="10" Height="30"  Background="Transparent" CornerRadius="20">
        ///                     <Button x:Name="updownbtn" Style="{StaticResource btnStyle}"
        ///                             FontSize="17"
        ///                             Margin="-5,-10,0,0"
        ///                             Content="&#xE9C7;"/>
        ///                 </Border>
        ///             </DataTemplate>
        ///         </chat:InputToolbarItem.ItemTemplate>
        ///     </chat:InputToolbarItem>
        /// </chat:SfAIAssistView.InputToolbarItems>
        /// ```
        ///
        ///
        /// # [MainPage.xaml.cs](#tab/tabid-1)
        /// ```
        ///     SfAIAssistView.InputToolbarItems = new ObservableCollection<InputToolbarItem>()
        ///     {
        ///        new InputToolbarItem(){ItemType= InputToolbarItemType.Toggle,Tooltip="Thinking",IsLiked=true,Index=0},
        ///        new InputToolbarItem(){ItemType= InputToolbarItemType.Gallery,Tooltip="Add attachment",Index=1},
        ///        new InputToolbarItem(){ItemType= InputToolbarItemType.Microphone,Tooltip="Microphone",Index=2},
        ///        new InputToolbarItem(){ItemType= InputToolbarItemType.Emoji,Tooltip="Emoji",Index=3},
        ///        new InputToolbarItem(){ItemType= InputToolbarItemType.Add,Tooltip="Add",Index=4},
        ///     };
        /// ```
        /// </example>

        public ObservableCollection<InputToolbarItem> InputToolbarItems
        {
            get { return (ObservableCollection<InputToolbarItem>)GetValue(InputToolbarItemsProperty); }
            set { SetValue(InputToolbarItemsProperty, value); }
        }

        /// <summary>
        /// Gets or sets an option that lets you position the InputToolbarItems in the AssistView.
        /// </summary>
        /// <value>A <see cref="ToolbarPosition"/> that enumerates the options in which toolbar appears.</value>
        /// <example>
        /// # [MainPage.xaml](#tab/tabid-2)
        /// The following example shows how to position the input toolbar to the bottom of AI AssistView.
        ///
        /// ```
        /// <chat:SfAIAssistView InputToolbarPosition="Bottom">
        /// ```
        ///
        ///
        /// # [MainPage.xaml.cs](#tab/tabid-1)
        /// ```
        ///     SfView.InputToolbarPosition = ToolbarPosition.Right;
        /// ```
        /// </example>

        public ToolbarPosition InputToolbarPosition
        {
            get { return (ToolbarPosition)GetValue(InputToolbarPositionProperty); }
            set { SetValue(InputToolbarPositionProperty, value); }
        }

        /// <summary>
        /// Gets or sets an option that lets you display the InputToolbar template.
        /// </summary>
        /// <value>A <see cref="DataTemplate"/> that represents an option to display the InputToolbar template.</value>
        /// <example>
        /// # [MainPage.xaml](#tab/tabid-2)
        /// The following example shows how to change header for InputToolbar.
        ///
        /// ```
        /// <chat:SfAIAssistView.InputToolbarHeaderTemplate>
        ///     <DataTemplate>
        ///         <StackPanel Orientation="Horizontal" Margin="5">
        ///             <TextBlock Text="&#xE6D3;" FontSize="20" Foreground="Black" FontFamily="{StaticResource FontIcon}" Margin="0,0,12,0"/>
        ///             <TextBlock Text="Actions" FontSize="20" Foreground="Black" FontFamily="{StaticResource FontIcon}"/>
        ///         </StackPanel>
        ///     </DataTemplate>
        /// </chat:SfAIAssistView.InputToolbarHeaderTemplate>
        /// ```
        /// </example>

        public DataTemplate InputToolbarHeaderTemplate
        {
            get { return (DataTemplate)GetValue(InputToolbarHeaderTemplateProperty); }
            set { SetValue(InputToolbarHeaderTemplateProperty, value); }
        }

        internal bool IsRequestCancelled
        {
            get { return _isRequestCancelled; }
            set
            {
                // A plain field with no change notification. Once true, UpdateStopRespondingState
                // keeps the stop presenter collapsed.
                if (_isRequestCancelled != value)
                {
                    _isRequestCancelled = value;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SfAIAssistView"/> class.
        /// </summary>


        public SfAIAssistView()
        {
            DefaultStyleKey = typeof(SfAIAssistView);
            // SetCurrentValue gives each instance its own list without creating a local value, so
            // a later binding or assignment still takes effect. The Messages callback fires here,
            // but chatItemsControl is still null, so no source is built yet.
            SetCurrentValue(MessagesProperty, new ObservableCollection<object>());
            Loaded += SfAIAssistView_Loaded;
            // Each instance gets its own collection instead of sharing a null default. Assigning
            // it runs OnResponseToolbarItemsChanged, which subscribes to CollectionChanged.
            // FindAllChatItems returns nothing before the template exists, so CurrentUser is not
            // touched at this point.
            if (this.ResponseToolbarItems == null)
            {
                ResponseToolbarItems = new ObservableCollection<ResponseToolbarItem>();
            }
            if (this.InputToolbarItems == null)
            {
                InputToolbarItems = new ObservableCollection<InputToolbarItem>();
            }
        }
        /// <summary>
        /// Initialize the default toolbar items.
        /// </summary>
        private void InitializeDefaultResponseToolbarItems()
        {
            // Clear raises a Reset notification, whose NewItems and OldItems are null, so the
            // CollectionChanged handler ignores it. Each of the four Adds then raises its own Add
            // notification, which is mirrored onto every realized response chat item. The defaults
            // carry Index 0 to 3 in display order.
            this.ResponseToolbarItems.Clear();
            this.ResponseToolbarItems.Add(new ResponseToolbarItem() { ItemType = ToolBarItemType.Copy, Tooltip = ChatLocalizationResourceAccessor.Instance.GetString("Copy"), IsEnabled = true, Visible = true, Index = 0 });
            this.ResponseToolbarItems.Add(new ResponseToolbarItem() { ItemType = ToolBarItemType.Regenerate, Tooltip = ChatLocalizationResourceAccessor.Instance.GetString("Regenerate"), IsEnabled = true, Visible = true, Index = 1 });
            this.ResponseToolbarItems.Add(new ResponseToolbarItem() { ItemType = ToolBarItemType.Like, Tooltip = ChatLocalizationResourceAccessor.Instance.GetString("Like"), IsEnabled = true, Visible = true, Index = 2 });
            this.ResponseToolbarItems.Add(new ResponseToolbarItem() { ItemType = ToolBarItemType.Dislike, Tooltip = ChatLocalizationResourceAccessor.Instance.GetString("Dislike"), IsEnabled = true, Visible = true, Index = 3 });
        }

        /// <summary>
        /// Occurs when a suggestion item is selected from the <see cref="SuggestionsViewer"/> within the AI AssistView.
        /// This event provides notification when a user selects a suggestion from the viewer.
        /// </summary>
        /// <value>EventHandler <see cref="SuggestionClickedEventArgs"/></value>
        /// <remarks>
        /// The <see cref="SuggestionSelected"/> event is raised when a user selects a suggestion item from the <see cref="SuggestionsViewer"/>.
        /// This event provides details about the selected suggestion, including the item selected and the UI element associated with the suggestion.
        /// </remarks>
        /// <example>
        /// <code>
        /// // XAML for AI AssistView with SuggestionsViewer
        /// <chat:SfAIAssistView Suggestions="{Binding Suggestions}"
        ///                      SuggestionSelected="OnSuggestionSelected" />
        ///
        /// // Event handler in code-behind
        /// private void OnSuggestionSelected(object sender, SuggestionClickedEventArgs e)
        /// {
        ///     // Access the selected suggestion and UI element
        ///     var selectedSuggestion = e.Item as string; // Assuming the suggestion is a string
        ///     var suggestionView = e.View;
        ///
        ///     // Example: Display the selected suggestion in a label or perform other actions
        ///     resultLabel.Content = "Selected suggestion: " + selectedSuggestion;
        ///
        ///     // Optionally, you can customize or process the selected suggestion further
        ///     // e.g., Navigate to a different page based on the suggestion
        /// }
        /// </code>
        /// </example>
        public event EventHandler<SuggestionClickedEventArgs> SuggestionSelected;
        /// <summary>
        /// Event raised when an item in the input toolbar is clicked.
        /// This event is triggered when an item in the input toolbar is clicked.
        /// </summary>
        public event EventHandler<InputToolbarItemClickedEventArgs> InputToolbarItemClicked;
        /// <summary>
        /// Occurs when the AI assistant stops responding.
        /// This event is triggered when a stop responding action occurs, allowing the app and child elements to perform custom actions in response.
        /// </summary>
        /// <remarks>
        /// Use this event to handle logic such as updating the UI, notifying users, or performing cleanup tasks when the AI assistant stops responding.
        /// </remarks>

        public event EventHandler<EventArgs> StopResponding;

        /// <summary>
        /// Occurs when a response toolbar item is clicked, and handles related logic such as copying content, regenerating prompts, or updating like/dislike states.
        /// </summary>
        public event EventHandler<ResponseToolbarItemClickedEventArgs> ResponseToolbarItemClicked;

        /// <summary>
        /// Event triggered when a prompt message is requested.
        /// This event is fired when a new prompt message is requested within the AI assistant view.
        /// </summary>
        public event EventHandler<PromptRequestEventArgs> PromptRequest;

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code
        /// </summary>
        private void ApplyTemplatePrivate()
        {
            base.OnApplyTemplate();
            chatItemsControl = this.GetTemplateChild("ChatItems") as ChatItemsView;
            inputTextBox = this.GetTemplateChild("PART_Input") as RichTextBox;
            sendButton = this.GetTemplateChild("PART_Send") as Button;
            stopResponsePresenter = this.GetTemplateChild("stopResponeContentPresenter") as ContentPresenter;
            // The template must supply a presenter named "stopResponeContentPresenter", spelled
            // exactly so. It and the "suggest" viewer are dereferenced without a null check. The
            // stop button exists only when the presenter's Content is a Button.
            stopButton = stopResponsePresenter.Content as Button;

            // adding event handler for 'SuggestionSelected' event in SuggestView
            var sv = this.GetTemplateChild("suggest") as SuggestionsViewer;
            sv.ItemTapped += SuggestView_ItemTapped;
            // Messages may have been set before the template existed, while chatItemsControl was
            // null, so the source is built here.
            UpdateCollectionSource();
            if (stopButton != null)
            {
                stopButton.Click += StopButton_Click;
                stopButton.LostFocus += StopButton_LostFocus;
                stopButton.MouseLeave += StopButton_PointerExited;
            }
            // Defaults are attempted both here and on Loaded, because IsResponseToolbarVisible or
            // the collection can change between template application and load. They are added only
            // when the collection exists and is empty.
            InitializeToolbarItemsIfNeeded();
            // The handler was already attached by the property callback. The -= then += pair in
            // SubscribeToCollectionChangedEvents keeps exactly one subscription even when the
            // template is applied more than once.
            SubscribeToCollectionChangedEvents();

        }
        /// <summary>
        /// Event handler for the Lost focus event of stop button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StopButton_LostFocus(object sender, RoutedEventArgs e)
        {
            // Losing focus would return the button to its normal visual state. While a cancel is
            // in effect it is forced back to "Pressed".
            if (this.IsRequestCancelled)
            {
                VisualStateManager.GoToState(stopButton, "Pressed", true);
            }
        }
        /// <summary>
        /// Event handler for handling the pointer exited event of the Stop button.
        /// </summary>
        private void StopButton_PointerExited(object sender, MouseEventArgs e)
        {
            // Same as for lost focus: leaving the button with the pointer would reset the hover
            // state, so "Pressed" is reapplied while cancelled.
            if (this.IsRequestCancelled)
            {
                VisualStateManager.GoToState(stopButton, "Pressed", true);
            }
        }
        /// <summary>
        /// Event handler for the Stop button click event.
        /// </summary>
        private void StopButton_Click(object sender, RoutedEventArgs e)
        {
            // Check if StopRespondingCommand is not null and can be executed
            if (StopRespondingCommand != null && StopRespondingCommand.CanExecute(null))
            {
                // The command is executed with a null parameter, and only when CanExecute(null)
                // allows it. The StopResponding event is raised either way.
                StopRespondingCommand.Execute(null);
            }

            // Trigger StopResponding event
            StopResponding?.Invoke(this, EventArgs.Empty);

            // Update state to indicate the request has been cancelled
            IsRequestCancelled = true;
            // The flag is set before the state update, so UpdateStopRespondingState collapses the
            // presenter when EnableStopResponding is true.
            VisualStateManager.GoToState(stopButton, "Pressed", true);

            // Update the template of stopResponsePresenter based on the _isRequestCancelled flag
            UpdateStopRespondingState();
        }

        /// <summary>
        /// Event handler for the event occurs when a suggestion item has been tapped.
        /// </summary>
        private void SuggestView_ItemTapped(object sender, SuggestionClickedEventArgs args)
        {
            FrameworkElement? ele = sender as FrameworkElement;
            ITextMessage? message = null;
            // The message is built when either SuggestionSelected or PromptRequest is handled.
            if (SuggestionSelected != null || PromptRequest != null)
            {
                // When the viewer raises the tap without arguments, they are rebuilt from the
                // sender. For a ContentPresenter, its first FrameworkElement descendant supplies
                // both the DataContext used as the item and the view.
                if (args == null)
                {
                    if (ele is ContentPresenter)
                    {
                        ele = VisualUtils.FindDescendant(ele as ContentPresenter, typeof(FrameworkElement)) as FrameworkElement;
                    }
                    args = new SuggestionClickedEventArgs(ele.DataContext, ele);
                }
                SuggestionSelected?.Invoke(this, args);
                // The prompt is stamped with local time, which decides its place in the
                // date-ordered list. Its text is the suggestion's ToString().
                message = new TextMessage { Author = CurrentUser, DateTime = DateTime.Now, Text = args.Item.ToString() };
            }
            // isSuggestionClick is true, so the message is passed to PromptRequest but never added
            // to Messages by this control.
            RaisePromptRequest(message, true);
            UpdateStopRespondingState();
        }


        /// <summary>
        /// Update the collection source for the AI Assist view.
        /// </summary>
        private void UpdateCollectionSource()
        {
            // The comparer orders messages by DateTime ascending, oldest first. The raw Messages
            // is passed through "as IEnumerable", so a value that is not enumerable arrives as
            // null.
            IComparer<DateTime> comparers = Comparer<DateTime>.Create((x, y) => x.CompareTo(y));
            if (chatItemsControl != null)
            {
                // A new SortedMessages wrapper is created on every call and replaces the previous
                // ItemsSource.
                chatItemsControl.ItemsSource = new SortedMessages(Messages as IEnumerable, comparers, this);
            }
        }

        /// <summary>
        /// Raises to the Sorting
        /// </summary>
        private DateTime Sorting(IMessage arg)
        {
            return arg.DateTime;
        }

        /// <summary>
        /// Groups and Segments the chat item based on date for better readability in the ui
        /// </summary>
        private DateTime Grouping(IMessage message)
        {
            // Only the date part is kept, so messages from the same day at 09:00 and 14:30 fall
            // into one group.
            return message.DateTime.Date;
        }

        /// <summary>
        /// Handles loaded event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SfAIAssistView_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again after the control is removed from and re-added to the tree, so
            // this runs each time.
            LicenseHelper.ValidateLicense(true, Syncfusion.Licensing.Platform.WPF, "");
            // Apply StopRespondingTemplate to the stop button
            if (stopButton != null && StopRespondingTemplate != null)
            {
                // The template is applied again on load because the property callback can run
                // before the template, when stopButton is still null.
                stopButton.ContentTemplate = StopRespondingTemplate;
            }
            InitializeToolbarItemsIfNeeded();
        }

        /// <summary>
        /// Initialize default toolbar items
        /// </summary>

        private void InitializeToolbarItemsIfNeeded()
        {
            if (IsResponseToolbarVisible)
            {
                // Check if ResponseToolbarItems collection is empty or null
                if (this.ResponseToolbarItems?.Count == 0)
                {
                    InitializeDefaultResponseToolbarItems();
                }
            }

        }

        // The collection changed event to be wired for response toolbar items, input toolbar items, etc
        private void SubscribeToCollectionChangedEvents()
        {
            // Removing the handler before adding it prevents a duplicate subscription, which would
            // copy each new toolbar item twice onto every chat item.
            if (ResponseToolbarItems is INotifyCollectionChanged ResponseToolbarCollection)
            {
                ResponseToolbarCollection.CollectionChanged -= ResponseToolbarItems_CollectionChanged;
                ResponseToolbarCollection.CollectionChanged += ResponseToolbarItems_CollectionChanged;
            }
        }

        //Triggered response Toolbar items collection changed event
        private void ResponseToolbarItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {

            // While the toolbar is hidden, changes are not mirrored onto chat items. A later
            // SetResponseToolbarItemsOnChatItem rebuilds each item from the whole collection.
            if (!IsResponseToolbarVisible)
                return;

            // Each added item is copied once per realized response chat item and appended at the
            // end, so the copy's Index is that chat item's current toolbar count, not the source
            // item's Index. For example, with four toolbar items already on a chat item, the new
            // copy gets Index 4. The source item's Index is then overwritten with the same count,
            // so after the loop it holds the count from the last chat item visited. Removal below
            // matches on this Index.
            if (e.NewItems != null)
            {
                foreach (ResponseToolbarItem intem in e.NewItems)
                {
                    foreach (ChatItem item in FindAllChatItems())
                    {
                        // Here a response is identified by comparing author names rather than
                        // Author references, and CurrentUser is dereferenced. CurrentUser must
                        // therefore be set before any realized chat item exists.
                        if (item.Author.Name != CurrentUser.Name)
                        {
                            var newItem = new ResponseToolbarItem()
                            {
                                ItemType = intem.ItemType,
                                Tooltip = intem.Tooltip,
                                IsEnabled = intem.IsEnabled,
                                Visible = intem.Visible,
                                IsLiked = intem.IsLiked,
                                Index = item.ResponseToolbarItems.Count
                            };

                            if (intem.ItemTemplate != null)
                            {
                                newItem.ItemTemplate = intem.ItemTemplate;
                            }
                            // This write is what lets a later removal of the source item find its
                            // copies by Index.
                            intem.Index = item.ResponseToolbarItems.Count;
                            item.ResponseToolbarItems.Add(newItem);
                            //to wire up the click event of custom toolbar item, we added this method. 
                            item.WireUpToolbarItemEventHandlers();
                        }

                    }

                }
            }
            if (e.OldItems != null)
            {
                foreach (ResponseToolbarItem item in e.OldItems)
                {
                    foreach (ChatItem chatItem in FindAllChatItems())
                    {
                        if (chatItem.Author.Name != CurrentUser.Name)
                        {
                            // Removal finds the position by matching Index values. If several
                            // toolbar items share the Index, the last match wins. If none matches,
                            // the removed item's Index itself is used as the position. For
                            // example, an item whose Index is 4 that no copy matches removes
                            // whatever sits at position 4.
                            int removeindex = item.Index;
                            foreach (ResponseToolbarItem removeItem in chatItem.ResponseToolbarItems)
                            {
                                if (removeItem.Index == item.Index)
                                {
                                    removeindex = chatItem.ResponseToolbarItems.IndexOf(removeItem);
                                }
                            }
                            chatItem.ResponseToolbarItems.RemoveAt(removeindex);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// To find chatItem from chatItemView
        /// </summary>
        private IEnumerable<ChatItem> FindAllChatItems()
        {
            var result = new List<ChatItem>();
            if (chatItemsControl == null)
                return result;
            // ContainerFromIndex returns null for items whose containers are not generated, such
            // as virtualized rows scrolled out of view. Only realized chat items are returned, so
            // toolbar and visibility changes reach only those items.
            for (int i = 0; i < chatItemsControl.Items.Count; i++)
            {
                var container = chatItemsControl.ItemContainerGenerator.ContainerFromIndex(i) as ListViewItem;
                if (container != null)
                {
                    var chatItem = VisualUtils.FindDescendant(container, typeof(ChatItem)) as ChatItem;
                    if (chatItem != null)
                    {
                        result.Add(chatItem);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Callback method for handling changes to the StopRespondingTemplate property.
        /// </summary>
        private static void OnStopRespondingTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sfChat = (SfAIAssistView)d;
            if (sfChat != null)
            {
                sfChat.UpdateStopRespondingTemplate();
            }
        }

        private static void OnResponseToolbarItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sfChat = (SfAIAssistView)d;
            if (sfChat != null)
            {
                sfChat.OnResponseToolbarItemsChanged(e.OldValue, e.NewValue);
            }
        }
        //The changed event of ResponseToolbar Items property
        private void OnResponseToolbarItemsChanged(object oldValue, object newValue)
        {
            // The old collection is detached so that its later changes no longer reach chat items.
            if (oldValue is INotifyCollectionChanged ResponseToolbarCollection)
            {
                ResponseToolbarCollection.CollectionChanged -= ResponseToolbarItems_CollectionChanged;
            }

            if (newValue is INotifyCollectionChanged ResponseToolbar)
            {
                ResponseToolbar.CollectionChanged -= ResponseToolbarItems_CollectionChanged;
                ResponseToolbar.CollectionChanged += ResponseToolbarItems_CollectionChanged;
            }

            // Only an ObservableCollection value rebuilds the realized response items. Setting
            // null unsubscribes but leaves their current toolbar items in place.
            if (newValue is ObservableCollection<ResponseToolbarItem>)
            {
                foreach (ChatItem item in FindAllChatItems())
                {
                    if (item.Author.Name != CurrentUser.Name)
                    {
                        SetResponseToolbarItemsOnChatItem(item);
                    }
                }
            }
        }
        //Update the StopResponding Template
        private void UpdateStopRespondingTemplate()
        {
            if (stopButton != null)
            {
                // Update ContentTemplate of the stop button; the presenter is only shown and hidden
                stopButton.ContentTemplate = StopRespondingTemplate;
            }
        }

        private static void OnInputToolbarItemsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is SfAIAssistView sfAIAssistView)
            {
                if (sfAIAssistView != null)
                {
                    // Any value that is not an ObservableCollection of InputToolbarItem is treated
                    // as null.
                    sfAIAssistView.OnInputToolbarItemsCollectionChanged(e.OldValue as ObservableCollection<InputToolbarItem>, e.NewValue as ObservableCollection<InputToolbarItem>);
                }
            }
        }

        private void OnInputToolbarItemsCollectionChanged(ObservableCollection<InputToolbarItem> oldCollection, ObservableCollection<InputToolbarItem> newCollection)
        {
            // Unsubscribe from the previous collection's CollectionChanged event
            if (oldCollection != null)
            {
                oldCollection.CollectionChanged -= InputToolbarItems_CollectionChanged;
            }

            // Subscribe to the new collection's CollectionChanged event if it's not null
            if (newCollection != null)
            {
                newCollection.CollectionChanged += InputToolbarItems_CollectionChanged;
            }
        }

        //To manipulate toolbar items for user interaction or to manipulate something when items changed.
        private void InputToolbarItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Unlike response toolbar items, input items are forwarded as the same instances, not
            // copies. Before the template is applied, additions are not forwarded.
            if (e.NewItems != null)
            {
                foreach (InputToolbarItem intem in e.NewItems)
                {
                    if (inputTextBox != null)
                    {
                        inputTextBox.InputToolbarItems.Add(intem);
                        inputTextBox.WireUpInputToolbarItemEventHandlers();
                    }
                }
            }
            if (e.OldItems != null)
            {
                foreach (InputToolbarItem item in e.OldItems)
                {
                    // The same instance is removed from the input box, once the template has
                    // been applied.
                    inputTextBox?.InputToolbarItems.Remove(item);
                }
            }
        }

        /// <summary>
        /// The Update toolbar alignment based on changes for the property alignment
        /// </summary>
        private static void OnInputToolbarPropertyChanges(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sfchat = (SfAIAssistView)d;
            if (sfchat != null && sfchat.inputTextBox != null)
            {
                // Both IsInputToolbarVisible and InputToolbarPosition route here. Before the
                // template is applied there is no input box, and nothing happens. Buttons shown
                // after load are wired here.
                sfchat.inputTextBox.UpdateToolbarAlignment();
                sfchat.inputTextBox.WireUpInputToolbarItemEventHandlers();
            }
        }

        /// <summary>
        /// Raises to the InputToolbarItem Clicked
        /// </summary>
        internal void RaiseToolBarItemClicked(InputToolbarItem item)
        {
            InputToolbarItemClicked?.Invoke(this, new InputToolbarItemClickedEventArgs(item));

        }
        /// <summary>
        /// Raises when a prompt is requested
        /// </summary>
        internal void RaisePromptRequest(ITextMessage? message, bool isSuggestionClick = false)
        {
            // Only an IList source can receive new prompts. For any other Messages value,
            // PromptRequest is not raised and the stop-responding state is not updated.
            if (Messages is IList)
            {
                var messages = Messages as IList;
                bool handled = false;
                if (messages != null)
                {
                    if (PromptRequest != null)
                    {
                        var eventArgs = new PromptRequestEventArgs(message);
                        PromptRequest?.Invoke(this, eventArgs);
                        handled = eventArgs.Handled;
                    }
                    // A handler that sets Handled keeps the prompt out of Messages. Suggestion
                    // clicks are never added here; they are only passed to PromptRequest.
                    if (!handled && !isSuggestionClick)
                        messages.Add(message);

                }
                UpdateStopRespondingState();
            }
        }

        /// <summary>
        /// Update content presenter state for stop respond button
        /// </summary>
        internal void UpdateStopRespondingState()
        {
            // When EnableStopResponding is false, the presenter's visibility is left untouched.
            // When it is true, the presenter is first shown and reset to "Normal", then hidden
            // again if a cancel is in effect. The presenter must exist, that is, the template must
            // be applied.
            if (EnableStopResponding)
            {
                stopResponsePresenter.Visibility = Visibility.Visible;
                if (stopButton != null)
                    VisualStateManager.GoToState(stopButton, "Normal", true);
                if (IsRequestCancelled)
                {
                    stopResponsePresenter.Visibility = Visibility.Collapsed;
                }
            }

        }
        private static void OnMessageCollectionChanged(DependencyObject d,
                                  DependencyPropertyChangedEventArgs e)
        {
            var sfChat = (SfAIAssistView)d;
            // Setting Messages to null leaves the previous source displayed, because the view is
            // rebuilt only for a non-null value.
            if (sfChat != null && e.NewValue != null)
            {
                sfChat.UpdateCollectionSource();
            }

        }
        //The changed event of ResponseToolbarVisible property
        private static void ResponseToolbarVisibleChanged(DependencyObject d,
                                 DependencyPropertyChangedEventArgs e)
        {
            var sfChat = (SfAIAssistView)d;
            if (sfChat != null)
            {
                foreach (ChatItem item in sfChat.FindAllChatItems())
                {
                    // Authors are compared by reference here, unlike the name comparison used when
                    // items are added or removed.
                    if (item.Author != sfChat.CurrentUser)
                    {
                        item.IsResponseToolbarVisible = (bool)e.NewValue;
                    }
                }

            }
        }
        /// <summary>
        /// Method to set the ResponseToolbarItems to the chatItem.
        /// </summary>
        /// <param name="chatItem"></param>
        internal void SetResponseToolbarItemsOnChatItem(ChatItem chatItem)
        {
            if (chatItem == null)
                return;
            var author = chatItem.Author;
            // Authors are compared by reference here, so a response is any item whose Author is
            // not the same instance as CurrentUser. When CurrentUser is null, every chat item
            // counts as a response.
            if (author != CurrentUser)
            {
                // An empty collection is filled with the four defaults before copying, so a
                // response item never ends up with an empty toolbar from this method. The item is
                // cleared afterwards, since filling also mirrors the defaults onto it.
                if(ResponseToolbarItems.Count == 0)
                {
                    InitializeDefaultResponseToolbarItems();
                }
                chatItem.ResponseToolbarItems.Clear();
                // Copies keep the source item's Index, whereas copies added through
                // CollectionChanged take the chat item's current count. The same item type is
                // never shared: each chat item gets its own ResponseToolbarItem instances, and
                // only ItemTemplate is reused.
                foreach (ResponseToolbarItem baritem in ResponseToolbarItems)
                {
                    ResponseToolbarItem viewModelItem = new ResponseToolbarItem()
                    {
                        ItemType = baritem.ItemType,
                        Tooltip = baritem.Tooltip,
                        IsEnabled = baritem.IsEnabled,
                        Visible = baritem.Visible,
                        IsLiked = baritem.IsLiked,
                        Index = baritem.Index
                    };
                    if (baritem.ItemTemplate != null)
                    {
                        viewModelItem.ItemTemplate = baritem.ItemTemplate;
                    }
                    chatItem.ResponseToolbarItems.Add(viewModelItem);
                }
            }
            else
            {
                chatItem.ResponseToolbarItems.Clear();
            }
        }

        /// <summary>
        /// Handles the click event for response toolbar items, performing actions like copying, regenerating, liking, or disliking content.
        /// </summary>

        internal void HandleResponseToolbarItemClick(ResponseToolbarItem item, ChatItem chatItem)
        {
            // The event is raised for every item type, including custom ones, and before the null
            // check, so handlers may receive a null item.
            ResponseToolbarItemClicked?.Invoke(this, new ResponseToolbarItemClickedEventArgs(item, chatItem));
            if (item == null)
                return;

            if (item.ItemType == ToolBarItemType.Copy)
            {
                CopyContent(chatItem);
            }
            else if (item.ItemType == ToolBarItemType.Regenerate)
            {
                var menuItemClickArgs = new MenuItemClickedEventArgs(chatItem, ToolBarItemType.Regenerate);
                // ButtonsClicked acts only on Copy, so for Regenerate the control itself does
                // nothing more than refresh the stop-responding state.
                ButtonsClicked(chatItem, menuItemClickArgs);
                UpdateStopRespondingState();
            }
            else if (item.ItemType == ToolBarItemType.Like || item.ItemType == ToolBarItemType.Dislike)
            {
                // Like and Dislike exclude each other. The clicked item's IsLiked becomes true for
                // Like and false for Dislike, and the opposite item is reset to null. For example,
                // clicking Dislike sets Dislike to false and Like to null. Clicking Like again
                // leaves it at true.
                if (chatItem != null && chatItem.ResponseToolbarItems != null)
                {
                    foreach (var toolbarItem in chatItem.ResponseToolbarItems)
                    {
                        if (toolbarItem != null)
                        {
                            if (toolbarItem.ItemType == item.ItemType) // set IsLiked value for clicked item
                            {
                                toolbarItem.IsLiked = item.ItemType == ToolBarItemType.Like;
                            }
                            else if ((item.ItemType == ToolBarItemType.Like && toolbarItem.ItemType == ToolBarItemType.Dislike) ||
                                     (item.ItemType == ToolBarItemType.Dislike && toolbarItem.ItemType == ToolBarItemType.Like)) // set IsLiked value for another item
                            {
                                toolbarItem.IsLiked = null;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For handling the menu items click on response buttons, and performing specific actions like copying content.
        /// </summary>
        internal void ButtonsClicked(ChatItem item, MenuItemClickedEventArgs args)
        {
            if (args.MenuType == ToolBarItemType.Copy && item != null)
            {
                CopyContent(item);
            }
        }

        /// <summary>
        /// For copying the content of the chat item.
        /// </summary>
        private void CopyContent(ChatItem item)
        {
            // Only text messages are copied. Other content leaves the clipboard unchanged.
            if (item.Content != null && item.Content is ITextMessage)
                Clipboard.SetText((item.Content as ITextMessage).Text.ToString());
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code
        /// </summary>
        public override void OnApplyTemplate()
        {
            ApplyTemplatePrivate();
        }
    }
    /// <summary>
    /// Provides data for the event raised when a suggestion item is selected.
    /// Contains the selected suggestion and the UI element that represents it.
    /// </summary>
    public class SuggestionClickedEventArgs
    {
        /// <summary>
        /// Gets the item that was selected from the suggestion list.
        /// This property represents the object that the user selected from the displayed suggestions.
        /// </summary>
        public object Item { get; internal set; }
        /// <summary>
        /// Gets the UI element that is associated with the selected suggestion.
        /// This element is typically the visual representation of the suggestion that was chosen.
        /// </summary>
        public UIElement View { get; internal set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SuggestionClickedEventArgs"/> class.
        /// This constructor sets the selected suggestion item and its associated UI element.
        /// </summary>
        /// <param name="item">The suggestion item selected by the user.</param>
        /// <param name="view">The UI element representing the selected suggestion.</param>
        public SuggestionClickedEventArgs(object item, UIElement view)
        {
            this.Item = item;
            this.View = view;
        }
    }
    /// <summary>
    /// Provides data for the menu item clicked event.
    /// Contains information about the item that was clicked and the type of menu item action that was triggered.
    /// </summary>
    public class MenuItemClickedEventArgs
    {
        /// <summary>
        /// Gets the chat item that the menu item is associated with.
        /// This property represents the chat item that was clicked to trigger the menu item action.
        /// </summary>
        public ChatItem ChatItem { get; internal set; }
        /// <summary>
        /// Gets the type of toolbar item that was clicked.
        /// This property indicates the specific type of action that was triggered by the menu item.
        /// </summary>
        public ToolBarItemType MenuType { get; internal set; }
        /// Initializes a new instance of the <see cref="MenuItemClickedEventArgs"/> class.
        /// This constructor sets the clicked chat item and the corresponding toolbar item type for the menu item.

        public MenuItemClickedEventArgs(ChatItem item, ToolBarItemType menuType)
        {
            this.ChatItem = item;
            this.MenuType = menuType;
        }
    }
    /// <summary>
    /// Provides data for prompt request events.
    /// This class encapsulates information about the input message that triggered the prompt request event.
    /// It allows handling the input message and specifies whether the event has been handled or not.
    /// </summary>
    public class PromptRequestEventArgs : EventArgs
    {
        /// Gets the input message that triggered the prompt request.
        /// This property contains the message that was entered by the user, prompting the event to be raised.
        public IMessage InputMessage { get; internal set; }
        /// <summary>
        /// Gets or sets a value indicating whether the prompt request event has been handled.
        /// If set to true, the message won't be added into the AssistView; otherwise, it will be.
        /// </summary>
        public bool Handled { get; set; }

        /// Initializes a new instance of the <see cref="PromptRequestEventArgs"/> class.
        /// This constructor sets the input message that is associated with the prompt request event.

        public PromptRequestEventArgs(IMessage message)
        {
            // Handled starts false, so the message is added to an IList Messages unless a handler
            // sets it.
            InputMessage = message;
        }
    }
    /// <summary>
    ///  Represents a control used to display a list view within the AI assist view.
    /// </summary>
    [System.ComponentModel.DesignTimeVisibleAttribute(false)]
    public class ChatItemsView : ListView
    {
        // Initializes the new instance of the <see cref="ChatItemsView"/> class.
        public ChatItemsView() { }


        /// <summary>
        /// To scroll the listbox to the last item.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            // Scrolling is deferred to Loaded priority, so the new containers are generated before
            // ScrollIntoView runs. This happens after every change, removals included.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {

                var lastItem = ItemContainerGenerator.Items.LastOrDefault();
                this.ScrollIntoView(lastItem);
            }), DispatcherPriority.Loaded);
        }

    }

}
