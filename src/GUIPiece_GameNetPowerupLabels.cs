/*
 * Creates world-space labels that follow game objects and removes them once they hide. AddLabel
 * instantiates the prefab under this piece, fills in the icons, text and follow target, shows it
 * and records it in m_labels. Each OnUpdate destroys hidden labels and prunes the list, while
 * Reset destroys all labels at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIPiece_GameNetPowerupLabels : GUIPiece
{
    public GUIWorldSpaceLabel labelPrefab;
    
    public List<GUIWorldSpaceLabel> m_labels = new List<GUIWorldSpaceLabel>();
    
    public GUIWorldSpaceLabel AddLabel(string costumeIconName,
                                       string text,
                                       string powerupIconName,
                                       GameObject followObject,
                                       Vector3 followPosOffset)
    {
        GUIWorldSpaceLabel label = TransformUtils.Instantiate(labelPrefab, transform);
        // Forces unit scale on the new label after it is instantiated under this transform.
        label.transform.localScale = Vector3.one;
        label.CostumeIconName = costumeIconName;
        label.Text = text;
        label.IconName = powerupIconName;
        label.Follower.Target = followObject;
        label.Follower.Offset = followPosOffset;
        label.ShowLabel();
        m_labels.Add(label);
        
        return label;
    }
    
    public void Reset()
    {
        m_labels.ForEach(label =>
        {
            if (label)
            {
                Destroy(label.gameObject);
            }
        });
        m_labels.Clear();
    }
    
    protected override void OnShowing()
    {
        base.OnShowing();
    }
    
    protected override void OnHiding()
    {
        base.OnHiding();
    }
    
    protected override void Awake()
    {
        base.Awake();
    }
    
    protected override void OnUpdate()
    {
        base.OnUpdate();
        
        m_labels.ForEach(label =>
        {
            if (label && label.IsHidden)
            {
                Destroy(label.gameObject);
            }
        });
        // Unity's Destroy takes effect after the current update, so labels destroyed above still
        // pass this test now and are removed on a later update.
        m_labels.RemoveAll(l => !l || !l.gameObject);
    }
}
