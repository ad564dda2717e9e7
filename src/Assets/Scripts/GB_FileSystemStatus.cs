/*
 * Shows a summary of the current data selection and opens the submenus used to change it. Update
 * copies each current value from GB_ManageModelData into its Text every frame and falls back to a
 * prompt when a level is unset. OpenMenu shows the file-system menu at the status menu's position
 * and rotation, hides every submenu, reveals the requested one and hides the status menu.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GB_FileSystemStatus : MonoBehaviour
{
  public GB_ManageModelData data;

  public Text title;
  public Text info;
  public Text speciesText;
  public Text modelSetText;
  public Text genomeSetText;
  public Text cellTypeText;
  public Text chromosomeText;
  public Text annotationText;

  public GameObject statusMenu;
  public GameObject fileSystemMenu;
  public GameObject speciesMenu;
  public GameObject genomeSetMenu;
  public GameObject cellTypeMenu;
  public GameObject modelSetMenu;
  public GameObject chromosomeMenu;
  public GameObject annotationMenu;
  public GameObject geneMenu;

  void Start()
  {
  }

  void OnEnable()
  {
    title.text = "Select Data";
    // The species count is the number of top-level entries in the model database.
    info.text = data.GetNumberOfSpecies() + " Species available";
  }



  // Update is called once per frame
  void Update()
  {
    if (data.currentSpecies != null)
    {
      speciesText.text = data.currentSpecies;
    }
    else
    {
      speciesText.text = "Select a species";
    }

    if (data.currentGenomeSet != null)
    {
      genomeSetText.text = data.currentGenomeSet;
    }
    else
    {
      genomeSetText.text = "Select a genome set";
    }

    if (data.currentCellType != null)
    {
      cellTypeText.text = data.currentCellType;
    }
    else
    {
      cellTypeText.text = "Select a cell type";
    }

    if (data.currentModelSet != null)
    {
      modelSetText.text = data.currentModelSet;
    }
    else
    {
      modelSetText.text = "Select a model set";
    }

    if (data.currentChromosome != null)
    {
      chromosomeText.text = data.currentChromosome;
    }
    else
    {
      chromosomeText.text = "Select a chromosome";
    }

    // The list of enabled annotations is joined with ", ", for example "A, B". It is shown only
    // when an annotation is set and at least one is enabled. Since every selection setter clears
    // currentAnnotation, the text reverts to the prompt after any higher-level change.
    if (data.currentAnnotation != null && GenomeManager.Instance.enabledAnnotations.Any())
    {
      annotationText.text = string.Join(", ", GenomeManager.Instance.enabledAnnotations);
    }
    else
    {
      annotationText.text = "Select annotation set";
    }
  }

  public void OpenMenu(GameObject go)
  {
    fileSystemMenu.SetActive(true);
    // Copying the pose places the file-system menu exactly where the status menu stood.
    fileSystemMenu.transform.position = statusMenu.transform.position;
    fileSystemMenu.transform.rotation = statusMenu.transform.rotation;

    speciesMenu.SetActive(false);
    genomeSetMenu.SetActive(false);
    cellTypeMenu.SetActive(false);
    modelSetMenu.SetActive(false);
    chromosomeMenu.SetActive(false);
    annotationMenu.SetActive(false);
    geneMenu.SetActive(false);

    // Activating the target after hiding all submenus leaves it visible even though it is one of
    // them.
    go.SetActive(true);
    statusMenu.SetActive(false);
  }

  public void OpenSpeciesMenu()
  {
    OpenMenu(speciesMenu);
  }

  public void OpenGenomeSetMenu()
  {
    OpenMenu(genomeSetMenu);
  }

  public void OpenCellTypeMenu()
  {
    OpenMenu(cellTypeMenu);
  }

  public void OpenModelSetMenu()
  {
    OpenMenu(modelSetMenu);
  }

  public void OpenChromosomeMenu()
  {
    OpenMenu(chromosomeMenu);
  }

  public void OpenAnnotationMenu()
  {
    OpenMenu(annotationMenu);
  }

  public void OpenGeneMenu()
  {
    OpenMenu(geneMenu);
  }
}
