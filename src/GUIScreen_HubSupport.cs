/*
 * A support screen that walks the user from picking a category, through writing a message, to
 * submitting it as an online task, then shows a sending, sent or failed panel. A state machine
 * advanced in OnUpdate decides which panel is active. OnStateUpdated, hooked up once in Awake,
 * does the per-frame work for the None, Sending and Sent states, and the button handlers move
 * between states. OnOpening resets the form and subscribes the button handlers, and OnClosing
 * unsubscribes them, so the two must stay paired.
 */
using System;
using UnityEngine;

public class GUIScreen_HubSupport : GUIScreen
{
    /// <summary>
    /// Back navigation is allowed only in Category and Composing. None lasts only until the next
    /// update chooses the first panel.
    /// </summary>
    private enum State
    {
        None,
        Category,
        Composing,
        Sending,
        Failed,
        Sent
    }

    [Serializable]
    public class Category
    {
        public string name;

        public string text;
    }

    [Header("Category")]
    public GUITransition categoryTransition;

    /// <summary>
    /// The list rows are built in this array's order, so a row index is also an index here. Each
    /// name is sent with the ticket and is also compared against deep-link data.
    /// </summary>
    public Category[] categories;

    public GUIElementList categoryList;

    [Header("Compose")]
    public GUITransition composeTransition;

    public UIInput bodyInput;

    public GameObject bodyTypePromptObject;

    public GUIButton sendButton;

    public GUIButtonTheme sendButtonEnabledTheme;

    public GUIButtonTheme sendButtonDisabledTheme;

    public GUIButton cancelButton;

    [Header("Sending")]
    public GUITransition sendingTransition;

    [Header("Sent")]
    public GUITransition sentTransition;

    [Header("Failed to send")]
    public GUITransition failedTransition;

    public UILabel failedReasonLabel;

    public GUIButton failedRetryButton;

    public GUIButton failedCancelButton;

    public string supportReplyTitleText = "SUPPORT_REPLY_TITLE";

    /// <summary>
    /// Real seconds the Sending panel stays up at least. With the default of 2, a task that
    /// finishes after 0.5 s still waits until the state has run for 2 s.
    /// </summary>
    public float sendingMinShowDuration = 2f;

    public float sentShowDuration = 3f;

    private SimpleStateMachine<State> m_stateMachine = new SimpleStateMachine<State>();

    /// <summary>
    /// Tracks the send button theme: true only while the body holds non-whitespace text.
    /// </summary>
    private bool m_canSend;

    private string m_deepLinkData;

    /// <summary>
    /// Passed to the submit task. It becomes the deep-link text when that text matches no category
    /// name.
    /// </summary>
    private string m_ticketId;

    private int m_categoryIndex;

    /// <summary>
    /// Kept so the Sending state can poll its status and Retry can restart the same task.
    /// </summary>
    private OnlineTask_SubmitSupportTicket m_submitSupportTicketTask;

    /// <summary>
    /// OnOpening does not read the link data; the None state reads it on update. That is why
    /// storing it after the push still takes effect.
    /// </summary>
    public void ShowForLink(string deepLinkData)
    {
        GUIScreenManager.PushScreen(this);
        m_deepLinkData = deepLinkData;
    }

    /// <summary>
    /// Returning false refuses back navigation while a submission is in flight or its result is
    /// showing. The failed panel has its own buttons instead.
    /// </summary>
    public override bool OnBack()
    {
        switch (m_stateMachine.State)
        {
            case State.Category:
            case State.Composing:
                return GUIScreenManager.PopScreen();
            default:
                return false;
        }
    }

    public override void OnOpening()
    {
        base.OnOpening();
        // Returning to None makes the next update choose between the category list and direct
        // composing.
        m_stateMachine.SetState(State.None);
        m_categoryIndex = 0;
        // Rows are built only on the first opening and reused afterwards, so the click handlers
        // added here are attached once.
        if (categoryList.ElementCount == 0)
        {
            Category[] array = categories;
            foreach (Category category in array)
            {
                GUIElement_HubSupportCategory gUIElement_HubSupportCategory = categoryList.AddElement<GUIElement_HubSupportCategory>();
                gUIElement_HubSupportCategory.name = category.name;
                gUIElement_HubSupportCategory.button.Clicked += OnCategoryButtonClicked;
                GUIUtils.SetTerm(gUIElement_HubSupportCategory.nameLabel, category.text);
            }
            categoryList.UpdateElementPositions();
        }
        bodyInput.value = string.Empty;
        bodyTypePromptObject.SetActive(true);
        sendButton.Theme = sendButtonDisabledTheme;
        m_canSend = false;
        // These subscriptions are removed in OnClosing. Without that, every reopen would add
        // another handler and fire sends twice.
        sendButton.Clicked += OnSendButtonClicked;
        cancelButton.Clicked += OnCancelButtonClicked;
        failedCancelButton.Clicked += OnFailedCancelButtonClicked;
        failedRetryButton.Clicked += OnFailedRetryButtonClicked;
    }

    public override void OnClosing()
    {
        base.OnClosing();
        m_submitSupportTicketTask = null;
        // Clearing the link means a later plain opening shows the category list again.
        m_deepLinkData = null;
        m_ticketId = string.Empty;
        sendButton.Clicked -= OnSendButtonClicked;
        cancelButton.Clicked -= OnCancelButtonClicked;
        failedCancelButton.Clicked -= OnFailedCancelButtonClicked;
        failedRetryButton.Clicked -= OnFailedRetryButtonClicked;
        GUIPiece.Get<GUIPiece_CommonBackButton>().Hide();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        m_stateMachine.UpdateState();
    }

    public void OnBodyChanged()
    {
        // A whitespace-only body is emptied entirely, so "   " becomes "", the prompt reappears
        // and sending is disabled.
        if (bodyInput.value.Trim() == string.Empty)
        {
            bodyInput.value = string.Empty;
            bodyTypePromptObject.SetActive(true);
            sendButton.Theme = sendButtonDisabledTheme;
            m_canSend = false;
        }
        else
        {
            bodyTypePromptObject.SetActive(false);
            sendButton.Theme = sendButtonEnabledTheme;
            m_canSend = true;
        }
    }

    private void OnCategoryButtonClicked(GUIButton button)
    {
        // A negative not-found result is clamped so it falls back to the first category.
        m_categoryIndex = Mathf.Max(0, categoryList.FindElementIndex((GUIElement_HubSupportCategory c) => c.button == button));
        categoryTransition.Hide();
        composeTransition.Show();
        UICamera.selectedObject = bodyInput.gameObject;
        GUIPiece.Get<GUIPiece_CommonBackButton>().Show();
        m_stateMachine.SetState(State.Composing);
    }

    private void OnSendButtonClicked(GUIButton button)
    {
        // The disabled state is only a theme, so clicks still arrive and must be ignored here.
        if (m_canSend)
        {
            composeTransition.Hide();
            sendingTransition.Show();
            GUIPiece.Get<GUIPiece_CommonBackButton>().Hide();
            m_stateMachine.SetState(State.Sending);
            // Each send builds a new task from the current ticket id, category name and body text.
            m_submitSupportTicketTask = new OnlineTask_SubmitSupportTicket(m_ticketId, categories[m_categoryIndex].name, bodyInput.value);
            OnlineManager.Instance.AddTask(m_submitSupportTicketTask, OnSubmitSupportTicketTaskFinished);
        }
    }

    private void OnCancelButtonClicked(GUIButton button)
    {
        if (m_stateMachine.State == State.Composing)
        {
            GUIScreenManager.PopScreen();
        }
    }

    private void OnFailedRetryButtonClicked(GUIButton button)
    {
        if (m_stateMachine.State == State.Failed)
        {
            // Retry reuses the same task, so it resends the same ticket id, category and body.
            failedTransition.SnapHide();
            sendingTransition.Show();
            m_stateMachine.SetState(State.Sending);
            m_submitSupportTicketTask.Restart();
            OnlineManager.Instance.AddTask(m_submitSupportTicketTask, OnSubmitSupportTicketTaskFinished);
        }
    }

    private void OnFailedCancelButtonClicked(GUIButton button)
    {
        if (m_stateMachine.State == State.Failed)
        {
            GUIScreenManager.PopScreen();
        }
    }

    private void OnSubmitSupportTicketTaskFinished(OnlineTask task)
    {
    }

    private void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
    {
        switch (state)
        {
            case State.None:
                if (string.IsNullOrEmpty(m_deepLinkData))
                {
                    categoryTransition.Show();
                    GUIPiece.Get<GUIPiece_CommonBackButton>().Show();
                    m_stateMachine.SetState(State.Category);
                    break;
                }
                // A deep link equal to a category name selects that category. Any other text is
                // used as the ticket id, and the category stays at index 0 as set in OnOpening.
                bool foundCategory = false;
                for (int i = 0; i < categories.Length; i++)
                {
                    if (m_deepLinkData == categories[i].name)
                    {
                        m_categoryIndex = i;
                        foundCategory = true;
                        break;
                    }
                }
                if (!foundCategory)
                {
                    m_ticketId = m_deepLinkData;
                }
                composeTransition.Show();
                UICamera.selectedObject = bodyInput.gameObject;
                m_stateMachine.SetState(State.Composing);
                break;
            case State.Sending:
                // The state leaves Sending only after both the minimum display time has passed and
                // the task has finished.
                if (stateRealTime >= sendingMinShowDuration && m_submitSupportTicketTask.Status == OnlineTaskStatus.Finished)
                {
                    sendingTransition.SnapHide();
                    if (m_submitSupportTicketTask.LastResult == OnlineClient.Result.OK)
                    {
                        sentTransition.Show();
                        GUIPiece.Get<GUIPiece_CommonBackButton>().Hide();
                        m_stateMachine.SetState(State.Sent);
                        // After a successful send, news is reloaded with its cache cleared.
                        OnlineManager.Instance.LoadNews(clearCache: true);
                    }
                    else
                    {
                        failedTransition.Show();
                        failedReasonLabel.text = OnlineClient.GetDisplayErrorMessage(m_submitSupportTicketTask.LastResult);
                        GUIPiece.Get<GUIPiece_CommonBackButton>().Hide();
                        m_stateMachine.SetState(State.Failed);
                    }
                }
                break;
            case State.Sent:
                // The sent panel stays for sentShowDuration real seconds, after which the screen
                // pops itself.
                if (stateRealTime >= sentShowDuration)
                {
                    GUIScreenManager.PopScreen();
                }
                break;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Subscribed once here rather than in OnOpening, because the state machine lives across
        // openings.
        m_stateMachine.StateUpdated += OnStateUpdated;
    }
}
