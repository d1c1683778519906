using UnityEngine;
using System.Collections;
