/*
 * Keeps a row of per-player point elements in step with the blackboard's player list while shown,
 * and lets clicks choose one player as the powerup target. OnShowing clears and rebuilds the list
 * before subscribing to blackboard updates and messages, and OnHiding unsubscribes. Each update
 * refreshes or adds an element per player, removes elements whose players are gone, sorts the
 * elements and sets the spacing. Speech messages are routed to the matching player's speech
 * bubble.
 */
using UnityEngine;

public class GUIPiece_GameNetPoints : GUIPiece
{
    public GUITransition nameTransition;
    
    public GUIElementList playerPointsList;
    public int playerSpacingNormal = 510;
    public int playerSpacingCramped = 480;
    
    /// <summary>
    /// 0 stands for no target. The getter returns the UID of the first flagged element, or 0 if
    /// none is flagged. The setter does nothing if that element already has the value; otherwise it
    /// clears every flag and flags the element with the matching UID, so an unknown UID leaves no
    /// target.
    /// </summary>
    public int PowerupTargetPlayerUID
    {
        get
        {
            GUIElement_GameNetPlayerPoints target = playerPointsList.FindElement<GUIElement_GameNetPlayerPoints>(
                e => e.IsPowerupTarget);
            return target ? target.PlayerUID : 0;
        }
        
        set
        {
            GUIElement_GameNetPlayerPoints target = playerPointsList.FindElement<GUIElement_GameNetPlayerPoints>(
                e => e.IsPowerupTarget);

            if (!target || target.PlayerUID != value)
            {
                playerPointsList.ForEachElement<GUIElement_GameNetPlayerPoints>(e => e.IsPowerupTarget = false);
                
                GUIElement_GameNetPlayerPoints element = playerPointsList.FindElement<GUIElement_GameNetPlayerPoints>(
                    e => e.PlayerUID == value);
                
                if (element)
                {
                    element.IsPowerupTarget = true;
                }
            }
        }
    }
    
    public void ShowNames()
    {
        nameTransition.Show();
    }
    
    public void HideNames()
    {
        nameTransition.Hide();
    }
    
    public GUIElement_GameNetPlayerPoints FindPlayer(int playerUID)
    {
        return playerPointsList.FindElement<GUIElement_GameNetPlayerPoints>(p => p.PlayerUID == playerUID);
    }
    
    private void UpdatePoints()
    {
        ClientBlackboard clientBlackboard = Singleton<NetClient>.Instance.ClientBlackboard;
        
        foreach (BlackboardPlayer player in clientBlackboard.Players)
        {
            GUIElement_GameNetPlayerPoints elementForPlayer = playerPointsList.FindElement<GUIElement_GameNetPlayerPoints>(
                p => p.PlayerUID == player.uid);
            
            if (elementForPlayer)
            {
                elementForPlayer.UpdateStatus(clientBlackboard, player);
            }
            else
            {
                elementForPlayer = playerPointsList.AddElement<GUIElement_GameNetPlayerPoints>();
                elementForPlayer.Setup(clientBlackboard, player);
                // The click handler is attached only when an element is created; elements that are
                // updated keep the handler they already have.
                elementForPlayer.button.Clicked = OnPlayerClicked;
            }
        }
        
        // Removes elements whose UID no longer matches any blackboard player. This runs after the
        // add pass, so only departed players are dropped.
        playerPointsList.RemoveAllElements<GUIElement_GameNetPlayerPoints>(
            e => clientBlackboard.Players.Find(p => p.uid == e.PlayerUID) == null);
        
        playerPointsList.SortElements<GUIElement_GameNetPlayerPoints>(
            (GUIElement_GameNetPlayerPoints a, GUIElement_GameNetPlayerPoints b) =>
            {
                // Comparing b against a places the local player (true) before everyone else. Ties
                // are then ordered by name and finally by UID, which makes the order stable.
                int result = b.IsLocalPlayer.CompareTo(a.IsLocalPlayer);
                
                if (result == 0)
                {
                    result = a.PlayerName.CompareTo(b.PlayerName);
                    
                    if (result == 0)
                    {
                        result = a.PlayerUID.CompareTo(b.PlayerUID);
                    }
                }
                
                return result;
            });
        
        // For example, a 4:3 aspect (about 1.333) with 4 players uses 480, while 16:9 or fewer
        // than 4 players uses 510.
        bool isCramped = MainCamera.Instance.GetComponent<Camera>().aspect <= 4.0f / 3.0f && clientBlackboard.Players.Count >= 4;
        playerPointsList.elementOffset.x = isCramped ? playerSpacingCramped : playerSpacingNormal;
        playerPointsList.UpdateElementPositions();
    }
    
    private void OnPlayerClicked(GUIButton button)
    {
        GUIElement_GameNetPlayerPoints element = playerPointsList.FindElement<GUIElement_GameNetPlayerPoints>(
            p => p.button == button);
        
        if (element)
        {
            // Starts from the element's current flag, so clicking the current target sets 0 and
            // clears it, while clicking another player targets that player.
            bool buttonToggleState = element.IsPowerupTarget;
            
            // can't target self, so reset toggled off
            if (element.IsLocalPlayer)
            {
                buttonToggleState = true;
            }
            
            // can't toggle if we aren't using powerups, so reset toggled off
            if (Mission.Instance && !Mission.Instance.EnablePowerups)
            {
                buttonToggleState = true;
            }
            
            PowerupTargetPlayerUID = buttonToggleState ? 0 : element.PlayerUID;
        }
    }
    
    private void OnClientBlackboardUpdated(ClientBlackboard clientBlackboard)
    {
        UpdatePoints();
    }
    
    private void OnClientBlackboardMessage(BlackboardMessage message)
    {
        if (message.type == BlackboardMessageType.Speech)
        {
            ShowSpeechBubble(message.dataInt, message.dataString, message.extraDataString);
        }
    }
    
    private void ShowSpeechBubble(int playerUID, string speechText, string speechParameter)
    {
        GUIElement_GameNetPlayerPoints element = playerPointsList.FindElement<GUIElement_GameNetPlayerPoints>(
            p => p.PlayerUID == playerUID);
        
        if (element)
        {
            element.GetComponent<GUISpeechBubble>().ShowSpeech(speechText, speechParameter);
        }
    }

    protected override void OnShowing()
    {
        base.OnShowing();
        playerPointsList.ClearElements();
        UpdatePoints();
        
        // Subscribing after the first rebuild means the handlers only ever see a list that is
        // already filled.
        Singleton<NetClient>.Instance.BlackboardUpdated += OnClientBlackboardUpdated;
        Singleton<NetClient>.Instance.BlackboardMessageReceived += OnClientBlackboardMessage;
    }
    
    protected override void OnHiding()
    {
        base.OnHiding();
        // Unsubscribing on hide stops updates to the list and speech bubbles while the piece is
        // hidden.
        Singleton<NetClient>.Instance.BlackboardUpdated -= OnClientBlackboardUpdated;
        Singleton<NetClient>.Instance.BlackboardMessageReceived -= OnClientBlackboardMessage;
    }
}
