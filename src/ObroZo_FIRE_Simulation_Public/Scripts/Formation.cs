/*
 * Lays out a grid of archers and moves it along a line taken from the parent Field3D whenever that
 * field raises onFieldUpdate. A preview instance rebuilds its archers from settings. Approving it
 * hands those archers to a new Formation GameObject under the field and starts a fresh preview.
 * Approved formations then forward reset, volley and arrow-count calls to each of their archers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Formation : MonoBehaviour
{
    private List<Archer> archers = new List<Archer>();
    public Archer archerTemplate;
    public ArcherSettings settings;
    public int cols;
    public int rows;
    public float xOffset;
    public float yOffset;

    public Field3D parentField;

    [Range(0f, 1f)]
    public float xPosition;
    public float yPosition;
    public float angle;

    private void Awake()
    {
        parentField = GetComponentInParent<Field3D>();
        // The Field3D must exist among the parents, or this line throws. OnDestroy removes this
        // handler.
        parentField.onFieldUpdate += this.UpdatePosition;
    }

    private void UpdatePosition()
    {
        (Vector3 topOfKey, Vector3 bottomOfKey) = parentField.GetScrumLine();

        // xPosition runs from 0 to 1 along the line between the two points, and yPosition then
        // offsets along world forward.
        transform.position = Vector3.Lerp(topOfKey, bottomOfKey, xPosition) + Vector3.forward * yPosition;
    }

    public void Preview()
    {
        DestroyArchers();
        cols = settings.archersPerRow;
        rows = settings.rows;
        
        for (int j = 0; j < rows; j++) {
            // Row j starts archersPerRow·xOffset/2 to the right and yOffset·j behind. With xOffset
            // 2 and 4 per row, the archers sit at +4, +2, 0 and -2 along transform.right.
            Vector3 startPos = transform.position + (transform.right * (settings.xOffset * settings.archersPerRow/2)) - (transform.forward * settings.yOffset * j);

            for (int i = 0; i < cols; i++) {
                Archer archer = Instantiate(archerTemplate, transform);
                archer.transform.position = startPos - (transform.right * settings.xOffset * i);
                archer.gameObject.SetActive(true);
                archers.Add(archer);
            }
        }
    }

    public void UpdateFormationDimensions()
    {
        cols = settings.archersPerRow;
        rows = settings.rows;
        xOffset = settings.xOffset;
        yOffset = settings.yOffset;
        (xPosition, yPosition, angle) = settings.GetFormationPosition();

        // Trims surplus archers from the end of the list, so the list length never exceeds
        // rows·cols.
        if (rows*cols < archers.Count) {
            for (int i = archers.Count - 1; i >= rows*cols; i--) {
                Destroy(archers[i].gameObject);
                archers.RemoveAt(i);
            }
        }
        
        for (int j = 0; j < rows; j++) {
            Vector3 startPos = transform.position + (transform.right * (settings.xOffset * settings.archersPerRow/2)) - (transform.forward * settings.yOffset * j);

            for (int i = 0; i < cols; i++) {
                // Archers are indexed row by row. Existing ones are moved, and only missing
                // indices are instantiated.
                if (j*cols + i < archers.Count) {
                    archers[j*cols + i].transform.position = startPos - (transform.right * settings.xOffset * i);
                } else {
                    Archer archer = Instantiate(archerTemplate, transform);
                    archer.transform.position = startPos - (transform.right * settings.xOffset * i);
                    archer.gameObject.SetActive(true);
                    archers.Add(archer);
                }
            }
        }
    }

    public void HidePreview()
    {
        DestroyArchers();
    }

    public void ApplySettings(Formation template)
    {
        settings = template.settings;
        xOffset = settings.xOffset;
        yOffset = settings.yOffset;
        cols = template.cols;
        rows = template.rows;
        xPosition = settings.xPosition;
        yPosition = settings.yPosition;
        angle = settings.angle;
    }

    public void UpdateArcherSettings()
    {
        settings = SimulationSettings.Instance.archerFormationSettings;
        foreach (Archer archer in archers)
        {
            archer.ApplySettings(settings);
        }
    }

    public Formation ApprovePreview()
    {
        GameObject formationObject = new GameObject("Archer Formation");
        formationObject.transform.position = this.transform.position;
        formationObject.transform.rotation = this.transform.rotation;
        formationObject.transform.parent = this.parentField.gameObject.transform;
        
        // AddComponent runs Awake on the new object, so it subscribes to the field straight away.
        Formation formation = formationObject.AddComponent<Formation>();
        // The list object itself is passed on, so the new formation owns these archers.
        formation.archers = this.archers;

        formation.ApplySettings(this);

        foreach (Archer archer in archers) {
            archer.ApplySettings(settings);
            archer.transform.parent = formationObject.transform;
        }

        // Must come before Preview, whose DestroyArchers would otherwise destroy the archers just
        // handed over.
        this.archers = new List<Archer>();

        Preview();

        return formation;
    }

    public Formation ApproveMirror()
    {
        Formation mirrorFormation = ApprovePreview();

        // Reflects the position along the scrum line about its midpoint, so 0.3 becomes 0.7. The
        // transform only moves when the field next raises onFieldUpdate.
        mirrorFormation.xPosition = 1f - mirrorFormation.xPosition;

        mirrorFormation.angle *= -1;

        return mirrorFormation;
    }

    void OnDestroy()
    {
        DestroyArchers();
        
        parentField.onFieldUpdate -= this.UpdatePosition;
    }

    void DestroyArchers()
    {
        // Returns early when there is nothing to destroy.
        if (archers.Count == 0) {
            return;
        }
        
        foreach (Archer archer in archers) {
            Destroy(archer.gameObject);
        }
        archers.Clear();
    }

    public void ResetArchers()
    {
        foreach (Archer archer in archers) {
            archer.ClearSimulationData();
        }
    }

    public void Barrage(List<Knight> targets)
    {
        foreach (Archer archer in archers) {
            archer.Volley(targets);
        }
    }

    public int GetArrowsFired()
    {
        // Total over this formation's archers only. Preview and approved formations each count
        // separately.
        int arrows = 0;

        foreach (Archer archer in archers) {
            arrows += archer.arrowsFired;
        }

        return arrows;
    }
}
